/*
 * Returns integers in [min, max) from a shared, lazily created RandomNumberGenerator. Draws at or
 * above limit, the largest multiple of the range, are rejected so each value is equally likely; a
 * range of 3 rejects only 4294967295.
 */
using System;
using System.Security.Cryptography;

namespace DALROVAN.Data
{
	internal class Random
	{
		static Random() { }
		
		public Random()
		{
		}
 
		public static int Range(int min,int max)
		{
			if (min > max) throw new ArgumentOutOfRangeException("min");
			uint range = (uint)((long)max - min);
			if (range == 0) return min;
			uint limit = uint.MaxValue - (uint.MaxValue % range);
			byte[] buffer = new byte[4];
			uint value;
			lock (_lock)
			{
				if(_random == null) _random = RandomNumberGenerator.Create();
				do
				{
					_random.GetBytes(buffer);
					value = BitConverter.ToUInt32(buffer, 0);
				} while (value >= limit);
			}
			return (int)(min + (long)(value % range));
		}
		
		static RandomNumberGenerator _random;
		static readonly object _lock = new object();
	}
}
