/*
 * Lists a slots game's states, numbered 0 to 17 in order. They cover dialogs, win phases,
 * spinning, autospin variants, disconnection, minigames and returns from dialogs, minigames and
 * events.
 */
namespace Raltero.Engine.Slots
{
    public enum SlotsGameStates
    {
        DIALOG_PAY_TABLE = 0,
        DIALOG_BUY_TOKENS = 1,
        DIALOG_FREESPIN_RESULTS = 2,
        PLAYABLE_UI = 3,
        WIN_PHASE1 = 4,
        WIN_PHASE2 = 5,
        WIN_PHASE3 = 6,
        SPINNING = 7,
        SPINNING_INTERRUPT = 8,
        DISCONNECTED = 9,
        MATH_TEST = 10,
        AUTOSPIN = 11,
        AUTOSPIN_FROM_WIN = 12,
        AUTOSPIN_FROM_LOSS = 13,
        RETURN_FROM_DIALOG = 14,
        MINIGAME = 15,
        RETURN_FROM_MINIGAME = 16,
        RETURN_FROM_EVENT = 17,
    }
}
