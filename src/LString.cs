/// <summary>
/// Names a set of text keys as static string constants, each equal to its field name except PLAY,
/// whose value is "PLAY1"; the class keeps no other state.
/// </summary>
public class LString {
	/// <summary>
	/// Sets nothing, since every member is static and an instance carries no state of its own.
	/// </summary>
	public LString() {}
	/// <summary>
	/// The fields are static but not readonly, so assigning one changes the key that every later
	/// read of it returns.
	/// </summary>
	public static string INTRO = "INTRO";
	public static string MAP = "MAP";
	public static string GARAGE = "GARAGE";
	/// <summary>
	/// Unlike its neighbours, PLAY's value is not its own name: it is "PLAY1", pairing with PLAY2
	/// below, so a lookup with PLAY matches an entry keyed PLAY1.
	/// </summary>
	public static string PLAY = "PLAY1";
	public static string PLAY2 = "PLAY2";
	public static string SETTINGS = "SETTINGS";
	public static string LANGUAGE = "LANGUAGE";
	public static string INSTRUCTIONS = "INSTRUCTIONS";
	public static string DESC = "DESC";
	/// <summary>
	/// UPG_1 to UPG_8 are eight numbered keys, each with a matching key ending in _DESC below, so
	/// every number has a title key and a description key.
	/// </summary>
	public static string UPG_1 = "UPG_1";
	public static string UPG_2 = "UPG_2";
	public static string UPG_3 = "UPG_3";
	public static string UPG_4 = "UPG_4";
	public static string UPG_5 = "UPG_5";
	public static string UPG_6 = "UPG_6";
	public static string UPG_7 = "UPG_7";
	public static string UPG_8 = "UPG_8";
	public static string UPG_1_DESC = "UPG_1_DESC";
	public static string UPG_2_DESC = "UPG_2_DESC";
	public static string UPG_3_DESC = "UPG_3_DESC";
	public static string UPG_4_DESC = "UPG_4_DESC";
	public static string UPG_5_DESC = "UPG_5_DESC";
	public static string UPG_6_DESC = "UPG_6_DESC";
	public static string UPG_7_DESC = "UPG_7_DESC";
	public static string UPG_8_DESC = "UPG_8_DESC";
	public static string PAUSE = "PAUSE";
	public static string RESUME = "RESUME";
	public static string RESTART = "RESTART";
	/// <summary>
	/// FAIL_1 to FAIL_4 form a numbered run, as do RESULT_1 to RESULT_4 and TURBO_INSTR_1 to
	/// TURBO_INSTR_3 further down.
	/// </summary>
	public static string FAIL_1 = "FAIL_1";
	public static string FAIL_2 = "FAIL_2";
	public static string FAIL_3 = "FAIL_3";
	public static string FAIL_4 = "FAIL_4";
	public static string STAGE = "STAGE";
	public static string CHECKPOINT = "CHECKPOINT";
	public static string STAGE_COMPLETED = "STAGE_COMPLETED";
	public static string LOCKED = "LOCKED";
	public static string TO_UNLOCK = "TO_UNLOCK";
	public static string UNLOCKED = "UNLOCKED";
	public static string RESULT_1 = "RESULT_1";
	public static string RESULT_2 = "RESULT_2";
	public static string RESULT_3 = "RESULT_3";
	public static string RESULT_4 = "RESULT_4";
	public static string TURBO_INSTR_1 = "TURBO_INSTR_1";
	public static string TURBO_INSTR_2 = "TURBO_INSTR_2";
	public static string TURBO_INSTR_3 = "TURBO_INSTR_3";
	public static string OUTRO = "OUTRO";
	public static string ENDGAME = "ENDGAME";
	public static string SKIP = "SKIP";
	public static string SHOP = "SHOP";
	/// <summary>
	/// DAILY_BONUS here and DAILYBONUS further down are separate keys differing only by the
	/// underscore, so each names its own entry.
	/// </summary>
	public static string DAILY_BONUS = "DAILY_BONUS";
	public static string SMALL_PACK = "SMALL_PACK";
	public static string MEDIUM_PACK = "MEDIUM_PACK";
	public static string LARGE_PACK = "LARGE_PACK";
	public static string DOUBLER = "DOUBLER";
	public static string DOUBLER_DESC = "DOUBLER_DESC";
	public static string PURCHASED = "PURCHASED";
	public static string OWNED = "OWNED";
	public static string REMOVE_ADS = "REMOVE_ADS";
	public static string QUIT = "QUIT";
	public static string AREYOUSURE = "AREYOUSURE";
	public static string LIKEIT = "LIKEIT";
	public static string GIVEUS5 = "GIVEUS5";
	public static string RATETHEGAME = "RATETHEGAME";
	public static string RATEUS = "RATEUS";
	public static string END = "END";
	public static string NEXT_IN = "NEXT_IN";
	public static string DAILYBONUSNOTIFICATION = "DAILYBONUSNOTIFICATION";
	public static string DONTMISSTHECHANCE = "DONTMISSTHECHANCE";
	public static string DAILYBONUS = "DAILYBONUS";
	public static string COLLECT = "COLLECT";
	public static string VIEWADTORECEIVEREWARD = "VIEWADTORECEIVEREWARD";
	public static string WELCOMEOFFER = "WELCOMEOFFER";
	public static string ENDSIN = "ENDSIN";
	public static string BUY = "BUY";
}
