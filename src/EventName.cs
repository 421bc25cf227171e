// Messenger event names of the S10 mini-games (the same names GameMessageType and the other views use).
public static class EventName
{
	public const string GAME_MSG_WHEEL_INITIALIZE = GameMessageType.GAME_MSG_WHEEL_INITIALIZE;
	public const string GAME_MSG_BUTTON_STATE_SPIN = GameMessageType.GAME_MSG_BUTTON_STATE_SPIN;
	public const string GAME_MSG_PLAY_SOUND = GameMessageType.GAME_MSG_PLAY_SOUND;
	public const string GAME_MSG_MORE_BONUS_EFFECT = GameMessageType.MSG_MORE_BONUS_EFFECT;
	public const string CONTINUE_WHEEL_GAME = "CONTINUE_WHEEL_GAME";
	public const string Exit_Bonus_Wheel = "Exit_Bonus_Wheel";
}
