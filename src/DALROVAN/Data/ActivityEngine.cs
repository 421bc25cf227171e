/*
 * Tracks free "present" spins a player holds and limits how many of them can be spent per UTC day.
 * The stock count lives in game data under PRESENTUSERFREECOUNT. The daily usage lives under
 * FREESPININFODATA as one long: the day is packed into the bits above 16 and the number used that
 * day is in the low 16 bits. The daily cap comes from the L_free_spins inter-scene parameter and
 * is 0 when that is absent. Initialize tops up the stock asynchronously, ProcessActivity spends
 * one spin per paid spin, and the PresentSpin getter reports what can still be used today.
 */
using System;

namespace DALROVAN.Data
{
    class ActivityEngine
    {
        private int _presentSpinRemaining;
        private bool _isDebug = false;

        public int PresentSpin
        {
            // Reading this property also writes game data: when the stored day is not today, or
            // nothing is stored, it resets the record to today with a count of 0.
            get
            {
                _presentSpinRemaining = (int)DataManager.Instance.GetGameDataLong(ConfigDataTag.PRESENTUSERFREECOUNT);
                int? freeSpinsParam = DataManager.Instance.getInterSceneParamInt(ConfigDataTag.L_free_spins);
                int maxSpin = 0;
                if (freeSpinsParam.HasValue)
                {
                    maxSpin = freeSpinsParam.Value;
                }
                long lastInfo = DataManager.Instance.GetGameDataLong(ConfigDataTag.FREESPININFODATA);
                //!! 添加 bug list data 中的活动奖励 S !!//
                var date = DateTime.UtcNow;
                // Packs the day into one number, so month 3 and day 5 add 3*256+5 = 773 to
                // Year*4096; shifted left 16 bits, it leaves the low 16 bits free for the day's
                // count.
                long curInfo = date.Year * 4096 + date.Month * 256 + date.Day;
                if(_presentSpinRemaining > maxSpin)
                {
                    _presentSpinRemaining = maxSpin;
                }
                if(lastInfo != 0)
                {
                    if (lastInfo >> 16 == curInfo)
                    {
                        // Example: cap 5 and 2 already used today gives remainInfo 3, so a stock
                        // of 10 is reported as 3; a stock of 1 stays 1.
                        int freeCount = (int)(lastInfo & 0xffff);
                        int remainInfo = maxSpin - freeCount;

                        if (remainInfo > 0)
                        {
                            if (_presentSpinRemaining > remainInfo)
                            {
                                _presentSpinRemaining = remainInfo;
                            }
                        }

                        else
                        {
                            _presentSpinRemaining = 0;
                        }
                    }

                    else
                    {
                        lastInfo = curInfo << 16;
                        DataManager.Instance.SetGameDataLong(ConfigDataTag.FREESPININFODATA, lastInfo);
                    }
                }

                else
                {
                    lastInfo = curInfo << 16;
                    DataManager.Instance.SetGameDataLong(ConfigDataTag.FREESPININFODATA, lastInfo);
                }

                //!! 添加 bug list data 中的活动奖励 E !!//

                return _presentSpinRemaining; 
            } 
        }

        /// <summary>
        /// Loads the stored stock first, then adds whatever the asynchronous call delivers and
        /// saves the sum; a null result leaves the stock as loaded.
        /// </summary>
        private void ResetData()
        {
            //!! S 计算是否能添加spins，添加后，重置spins，相应 survive规则 S !!//
            _presentSpinRemaining = (int)DataManager.Instance.GetGameDataLong(ConfigDataTag.PRESENTUSERFREECOUNT);
            Action<int?> action = delegate(int? data)
            {
                if (data != null)
                {
                    _presentSpinRemaining += ((int)data);
                    DataManager.Instance.SetGameDataLong(ConfigDataTag.PRESENTUSERFREECOUNT, _presentSpinRemaining);
                }
            };
            DataManager.Instance.GetAsyncParamIntData(ConfigDataTag.PRESENTUSERFREECOUNT, action);
            //!! E 计算是否能添加spins，添加后，重置spins，相应 survive规则 E !!//    
        }

        public bool Initialize(bool isDebug = false)
        {
            _isDebug = isDebug;
            ResetData();

            return true;
        }

        /// <summary>
        /// Spends one present spin on a paid spin, if the daily cap allows it, by setting the
        /// result's PayToken to 0.
        /// </summary>
        public void ProcessActivity(ISpinResult result)
        {
            //!! 一次只能添加一个 spin，但是如果够的话，extra结果集添加好记录 !!//
            if (result.FreeSpin)
            {
                return;
            }

            _presentSpinRemaining = (int)DataManager.Instance.GetGameDataLong(ConfigDataTag.PRESENTUSERFREECOUNT);

            if (_presentSpinRemaining > 0)
            {
                //!! S 设定 spins 的价值设定 S !!//
                int? freeSpinsParam = DataManager.Instance.getInterSceneParamInt(ConfigDataTag.L_free_spins);
                int maxSpin = 0;
                if (freeSpinsParam.HasValue)
                {
                    maxSpin = freeSpinsParam.Value;
                }
                long lastInfo = DataManager.Instance.GetGameDataLong(ConfigDataTag.FREESPININFODATA);
                // This uses the low 16 bits as stored without checking the date; the PresentSpin
                // getter is what resets the record to a new day.
                int remaining = maxSpin - (int)(lastInfo & 0xffff);

                if (remaining <= 0)
                {
                    return;
                }

                long freeCount = lastInfo & 0xffff;
                freeCount++;
                var date = DateTime.UtcNow;
                long curInfo = date.Year * 4096 + date.Month * 256 + date.Day;
                // Rewrites the record with today's date and the count raised by one.
                lastInfo = curInfo << 16 | freeCount;
                DataManager.Instance.SetGameDataLong(ConfigDataTag.FREESPININFODATA, lastInfo);
                //!! E 设定 spins 的价值设定 E !!//
                --_presentSpinRemaining;
                result.PayToken = 0;

                // Example: cap 5, used 2, stock 10 gives remaining 3; after spending, stock is 9
                // and remaining 2, so the result reports min(9, 2) = 2.
                remaining--;
                if (_presentSpinRemaining < remaining)
                {
                    remaining = _presentSpinRemaining;
                }
                result.PresentSpinRemaining = remaining;
                DataManager.Instance.SetGameDataLong(ConfigDataTag.PRESENTUSERFREECOUNT, _presentSpinRemaining);
            }
        }

        /// <summary>
        /// Returns true only outside debug mode, when DataManager flags the result's token amount.
        /// </summary>
        public bool IsShieldSpin(ISpinResult result, bool debugMode = false)
        {
            if (!debugMode && DataManager.Instance.IsShieldSpin(result.AmoutToken))
                return true;
            return false;
        }
    }
}
