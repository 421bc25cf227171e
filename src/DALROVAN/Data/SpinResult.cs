/*
 * Holds one spin's bet, reel matrix, per-line wins and mini-game results. The constructor sets the
 * bet amount as unit times lines and starts PayToken at that amount. The engine fills in the rest
 * and then calls CalculatePayout. That call adds line wins and token-type mini-game payouts to
 * TotalPayout and tallies free spins and the trust-client flag.
 */
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.Data
{
	public class SpinResult : ISpinResult
	{
		private int _payToken;
		private int _presentSpinRemaining;
		private int _betAmountToken;
		private int _betUnit;
		private int _betLines;
		private int _spinNumber;
		private long[] _lineWins;
		private short[,] _matrix;
		private IMiniGameResult[] _miniGameResults;
		private int _bonusPayout;
		private long _totalLine;
		private long _totalLinePayout;
		private long _totalPayout;
		private long _totalMiniGamePayout;
		private int _bonus;
		private int _scatters;
		private int _freeSpinsRemaining;
		private bool _isFreeSpin;
		private bool _hasTrustC;
        private int _freeCount;

		public SpinResult (int spinNum, int betUnit, int betLines)
		{
			_spinNumber = spinNum;
			_betUnit = betUnit;
			_betLines = betLines;
			_betAmountToken = betUnit * betLines;
			// PayToken starts as the full bet; for example, unit 10 over 20 lines costs 200. The
			// engine sets it to 0 for free spins.
			_payToken = _betAmountToken;
			_totalMiniGamePayout = 0;
			_totalPayout = 0;
			_totalLinePayout = 0;
			_bonusPayout = 0;
			_totalLine = 0;
			_hasTrustC = false;
            _freeCount = 0;
		}

        public IMiniGameResult[] MiniGameResults
        {
            get { return _miniGameResults; }
            set { _miniGameResults = value; }
        }

		public long TotalLine {
			get { return _totalLine; }
			set { _totalLine = value; }
		}

		public short[,] Matrix {
			get { return _matrix; }
			set { _matrix = value; }
		}

		public long[] LineWins {
			get { return _lineWins; }
			set { _lineWins = value; }
		}

		public int BonusPayout {
			get { return _bonusPayout; }
			set { _bonusPayout = value; }
		}

		public long TotalPayout {
			get { return _totalPayout; }
			set { _totalPayout = value; }
		}

		public long TotalLinePayout {
			get { return _totalLinePayout; }
			set { _totalLinePayout = value; }
		}

		public long TotalMiniGamePayout {
			get { return _totalMiniGamePayout; }
			set { _totalMiniGamePayout = value; }
		}

		public bool TrustC {
			get { return _hasTrustC; }
		}

        public int FreeCount
        {
            get{ return _freeCount;}
        }
		public bool FreeSpin {
			get { return _isFreeSpin; }
			set { _isFreeSpin = value; }
		}

		public int FreeSpinRemaining {
			get { return _freeSpinsRemaining; }
			set { _freeSpinsRemaining = value; }
		}

		public int Bonus {
			get { return _bonus; }
			set { _bonus = value; }
		}

		public int Scatter {
			get { return _scatters; }
			set { _scatters = value; }
		}

		public int AmoutToken {
			get { return _betAmountToken; }
		}

		public int BetUnit {
			get { return _betUnit; }
		}

		public int BetLines {
			get { return _betLines; }
		}

		public int SpinNumber {
			get { return _spinNumber; }
		}

		public int PayToken {
			get { return _payToken; }
			set { _payToken = value; }
		}

		public int PresentSpinRemaining {
			get { return _presentSpinRemaining; }
			set { _presentSpinRemaining = value; }
		}

		/// <summary>
		/// Appends by building an array one element longer each time, which keeps insertion order.
		/// </summary>
		public void addMiniResult (IMiniGameResult result)
		{
			if (_miniGameResults == null)
				_miniGameResults = new IMiniGameResult[]{result};
			else
				_miniGameResults = SlotEngineUtils.PushMiniGameResultArray (result, _miniGameResults);
		}

        /// <summary>
        /// Sums the value PANDORA_LINE_GET_DATA extracts from each non-zero line win without
        /// changing any total. PandoraSpin compares this sum against its multiple cap.
        /// </summary>
        public int TryGetTotalLines()
        {
            int ret = 0;
            for(int i = 0; i < LineWins.Length; i++)
            {
                if(LineWins[i] != 0){
                    ret += PandoraConst.PANDORA_LINE_GET_DATA(LineWins[i]);
                }
            }
            return ret;
        }
		/// <summary>
		/// Meant to run once per result. The line totals are reset, but TotalPayout and the free
		/// count accumulate, so a second call would add them again.
		/// </summary>
		public void CalculatePayout ()
		{
			_totalLine = 0;//一共中了几条线
			TotalLinePayout = 0;
			for (int i = 0; i < LineWins.Length; i++)
			{
				if (LineWins [i]!=0) {
					_totalLine += PandoraConst.PANDORA_LINE_GET_DATA(LineWins[i]);
					// Each winning line pays its extracted value times the bet unit; for example,
					// values 4 and 6 at unit 10 add 100.
					TotalLinePayout += PandoraConst.PANDORA_LINE_GET_DATA(LineWins[i]) * BetUnit;
				}
			}
			TotalPayout += TotalLinePayout;

			if (_miniGameResults != null) {
				// Token, delayed-token and bonus results pay into TotalPayout, and free-play
				// results add their BonusPayout as free spins. DELAYTOKENTRUSTC only sets the flag
				// and leaves its amount to PlusMyTokens.
				_totalMiniGamePayout = 0;
				foreach (IMiniGameResult result1 in _miniGameResults) {
					if (result1.ResultType == MiniGameResultType.TOKEN ||
						result1.ResultType == MiniGameResultType.DELAYTOKEN ||
						result1.ResultType == MiniGameResultType.BONUS) {
						_totalMiniGamePayout += result1.TotalPayout;
						TotalPayout += result1.TotalPayout;
					} else if (result1.ResultType == MiniGameResultType.FREEPLAY ||
						result1.ResultType == MiniGameResultType.DELAYFREEPLAY) {
                        _freeCount += result1.BonusPayout;
					} else if (result1.ResultType == MiniGameResultType.DELAYTOKENTRUSTC) {
                        _hasTrustC = true;
					}
				}
			}
		}
	}
}
