// Stand-in for the AndroidNativeAudio plug-in (the device's sound pool): it plays nothing, it only
// hands out the file and stream ids that the game keeps.
public static class AndroidNativeAudio {
    static int lastFileID;
    static int lastStreamID;

    public static void makePool(int maxStreams) {
    }

    public static int load(string audioFile, bool usePersistentDataPath) {
        return ++lastFileID;
    }

    public static int play(int fileID, float leftVolume, float rightVolume, int priority, int loop, float rate) {
        return ++lastStreamID;
    }

    public static void stop(int streamID) {
    }
}
