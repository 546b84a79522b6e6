using UnityEngine;

namespace RenriRen {
    public static class Expend {
        /// <summary>
        /// Destroys every child of the transform at once, so the caller can rebuild them in the same frame.
        /// </summary>
        public static void ClearChildrenImmediately(Transform transform) {
            for (int i = transform.childCount - 1; i >= 0; i--) {
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}
