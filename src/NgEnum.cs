/*
 * Shared enums for prefab type, transform channel and axis, plus lookup tables of texture sizes.
 */
using UnityEngine;

public class NgEnum
{
    public enum PREFAB_TYPE
    {
        All = 0,
        ParticleSystem,
        LegacyParticle,
        NcSpriteFactory
    };

    /// <summary>
    /// This array runs parallel to m_TextureSizeIntters. Entry i names the same size in both: index
    /// 3 is "256" here and 256 there, over powers of two from 32 to 4096.
    /// </summary>
    public static string[] m_TextureSizeStrings = {
		           "32",
		           "64",
		           "128",
		           "256",
		           "512",
		           "1024",
		           "2048",
		           "4096",
	};

    public static int[] m_TextureSizeIntters = {
		           32,
		           64,
		           128,
		           256,
		           512,
		           1024,
		           2048,
		           4096,
	};

    public NgEnum()
    {
    }
	
	public enum TRANSFORM{
		POSITION = 0,
		ROTATION,
		SCALE,
	}
	
	public enum AXIS{
		X = 0,
		Y,
		Z,
	}
}
