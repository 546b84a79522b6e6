/*
 * Holds one skin's appearance settings: English and Chinese display names, an unlock price, the
 * text glyphs drawn for black and white notes and their starred forms, and a palette of board and
 * UI colors. Unity serializes the private fields, so values come from inspector or asset data, and
 * the get-only properties give callers no way to change a skin.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class SkinData {
	[SerializeField] string m_Name = "Skin";
	[SerializeField] string m_NameChinese = "皮肤";
	/// <summary>
	/// ObscuredInt keeps the price encoded in memory. UnlockPrice returns that type rather than a
	/// plain int.
	/// </summary>
	[SerializeField] ObscuredInt m_Price = 0;
	/// <summary>
	/// Note glyphs are strings, so a skin may set multi-character text. Defaults are single
	/// symbols.
	/// </summary>
	[SerializeField] string m_BlackNote = "●";
	[SerializeField] string m_WhiteNote = "○";
	[SerializeField] string m_StarBlackNote = "★";
	[SerializeField] string m_StarWhiteNote = "☆";
	/// <summary>
	/// Colors have no initializer, so any left unset in serialized data stay all-zero, which is
	/// transparent black.
	/// </summary>
	[SerializeField] Color m_BG;
	[SerializeField] Color m_BGAlt;
	[SerializeField] Color m_ChessBoard;
	[SerializeField] Color m_BlackNoteColor;
	[SerializeField] Color m_WhiteNoteColor;
	[SerializeField] Color m_HighlightNote;
	[SerializeField] Color m_Cursor;
	[SerializeField] Color m_UIBG;
	[SerializeField] Color m_UIBGAlt;
	[SerializeField] Color m_UIFont;
	[SerializeField] Color m_UIFontAlt;
	[SerializeField] Color m_UIButtonFont;
	[SerializeField] Color m_UIButtonFontAlt;
	[SerializeField] Color m_UIHighlight;
	[SerializeField] Color m_UIHighlightAlt;
	[SerializeField] Color m_UIBar;
	[SerializeField] Color m_UIWindow;
	[SerializeField] Color m_UITitle;

	public string Name {
		get {
			return m_Name;
		}
	}

	public string NameChinese {
		get {
			return m_NameChinese;
		}
	}

	public ObscuredInt UnlockPrice {
		get {
			return m_Price;
		}
	}

	public string BlackNote {
		get {
			return m_BlackNote;
		}
	}

	public string WhiteNote {
		get {
			return m_WhiteNote;
		}
	}

	public string StarBlackNote {
		get {
			return m_StarBlackNote;
		}
	}
	
	public string StarWhiteNote {
		get {
			return m_StarWhiteNote;
		}
	}

	/// <summary>
	/// Color is a struct, so each getter returns a copy, and editing that copy leaves the skin
	/// unchanged.
	/// </summary>
	public Color BG {
		get {
			return m_BG;
		}
	}

	public Color BGAlt {
		get {
			return m_BGAlt;
		}
	}

	public Color ChessBoard {
		get {
			return m_ChessBoard;
		}
	}

	public Color BlackNoteColor {
		get {
			return m_BlackNoteColor;
		}
	}

	public Color WhiteNoteColor {
		get {
			return m_WhiteNoteColor;
		}
	}

	public Color HighlightNote {
		get {
			return m_HighlightNote;
		}
	}

	public Color Cursor {
		get {
			return m_Cursor;
		}
	}

	public Color UIBG {
		get {
			return m_UIBG;
		}
	}

	public Color UIBGAlt {
		get {
			return m_UIBGAlt;
		}
	}

	public Color UIFont {
		get {
			return m_UIFont;
		}
	}

	public Color UIFontAlt {
		get {
			return m_UIFontAlt;
		}
	}

	public Color UIButtonFont {
		get {
			return m_UIButtonFont;
		}
	}

	public Color UIButtonFontAlt {
		get {
			return m_UIButtonFontAlt;
		}
	}

	public Color UIHighlight {
		get {
			return m_UIHighlight;
		}
	}

	public Color UIHighlightAlt {
		get {
			return m_UIHighlightAlt;
		}
	}

	public Color UIBar {
		get {
			return m_UIBar;
		}
	}

	public Color UIWindow {
		get {
			return m_UIWindow;
		}
	}

	public Color UITitle {
		get {
			return m_UITitle;
		}
	}
}
