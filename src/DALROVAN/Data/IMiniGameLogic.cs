/*
 * Internal contract for a mini-game: Play with a bet and a multiplier, optionally in testing mode,
 * then Destroy.
 */
namespace DALROVAN.Data
{
    internal interface IMiniGameLogic
    {
        IMiniGameResult Play(int betAmount, int multiplier);

        IMiniGameResult Play(int betAmount, int multiplier, bool testing);

        void Destroy();
    }

}
