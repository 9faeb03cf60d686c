// The sound ids, in the eleven holders the scripts name them by. Every id is an index into
// AudioController.soundEffects; the enums are passed (int)-cast, the constant holders un-cast.
// The numbers follow the uses of the plain literal ids: 0 button click, 2 open or close a book or
// menu, 4 turn a page, 5 coins, 6 comic button, 12 dish level up, 13 level up, 15 VIP arrives,
// 17 experience, 18 quest completed, 19 functional item; 7 to 11 are the sounds only a holder
// names.

public partial class AudioController
{
	public enum Effects
	{
		SpendCoins = 5,
		Balloons = 7,
		End = 8
	}
	
	public static class AudioSourceType
	{
		public const int EFFECT_BUTTON_CLICK = 0;
		public const int EFFECT_EAT_CARROT = 9;
	}
	
	public static class AudioClipID
	{
		public const int UI_Default_mono = 0;
	}
}

public class ChefLoveAudioController
{
	public enum audio_id
	{
		click = 0
	}
}

public class AudioConfig
{
	public enum SoundEffects
	{
		Input_press = 0,
		Interface_books_close = 2,
		Interface_page = 4,
		Hostevent_activate = 10
	}
}

public class Common
{
	public enum PLAYONESHOT_SOUND
	{
		BUTTON = 0,
		CLOSE_MENU = 2,
		SWITCH_PAGE = 4
	}
}

public class AudioCenter
{
	public static class SE
	{
		public const int UI_Cancel = 2;
	}
}

public static class AudioType
{
	public const int UI_View = 0;
	public const int UI_UncheckOption = 2;
	public const int UI_Next = 4;
}

public static class SoundType
{
	public const int Btn = 0;
	public const int LvUpHappy = 13;
}

public static class AUDIO_ID
{
	public const int FINGER_ACTION = 0;
	public const int CLOSE_PAGE = 2;
}

public static class AUD
{
	public const int UI_Sound3 = 11;
}
