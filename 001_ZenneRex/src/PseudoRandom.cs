using System;
using UnityEngine;

/// <summary>
/// Psudo random生成器
/// </summary>
public static class PseudoRandom
{
    /// <summary>
    /// Xorshift state shared by every caller, so the order of calls decides the sequence. A zero
    /// state would stay zero forever.
    /// </summary>
    private static uint _seed = 537921554u;

    private static uint _Next()
    {
        // The shifts 13, 17 and 5 must stay together; from a nonzero state the result is never
        // zero.
        _seed ^= (_seed << 13);
        _seed ^= (_seed >> 17);
        _seed ^= (_seed << 5);

        return _seed;
    }

    #region 属性

    /// <summary>
    /// 获取各分量在（-1，1）之间的随机向量
    /// </summary>
    public static Vector2 insideUnitCircle
    {
        get
        {
            // Each component is drawn separately, so the point can fall anywhere in the square,
            // corners included.
            return new Vector2(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f));
        }
    }

    /// <summary>
    /// 获取各分量在（-1，1）之间的随机向量
    /// </summary>
    public static Vector3 insideUnitSphere
    {
        get
        {
            return new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f));
        }
    }

    /// <summary>
    /// 获取单位化的随机向量
    /// </summary>
    public static Vector3 onUnitSphere
    {
        get
        {
 	        return new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f)).normalized;
        }
    }

    /// <summary>
    /// seed
    /// </summary>
    public static int seed
    {
        // Values above int.MaxValue come back negative; setting that same value restores the
        // state.
        get { return (int)_seed; }
        set {
            // Zero is mapped to the default seed because a zero state would make _Next return only
            // zeros.
            if (value == 0)
                _seed = System.Convert.ToUInt32(537921554);
            else
                _seed = (uint)value;
        }

    }

    /// <summary>
    /// 获取（0，1）之间的随机值
    /// </summary>
    public static float value
    {
        get
        {
            // _Next is never zero from a nonzero seed, so the result is above zero.
            return (float)_Next() / uint.MaxValue;
        }
    }

    #endregion

    /// <summary>
    /// 获取（min， max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static float RandomRange(float min, float max)
    {
        return Range(min, max);
    }

    /// <summary>
    /// 获取（min， max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static int RandomRange(int min, int max)
    {
        return Range(min, max);
    }

    /// <summary>
    /// 获取（min， max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static float Range(float min, float max)
    {
        if (min == max)
        {
            return min;
        }
        else
        {
            return min + ((float)_Next()) * (max - min) / uint.MaxValue;
        }
    }

    /// <summary>
    /// 获取（min， max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static int Range(int min, int max)
    {
        if (min == max)
        {
            return min;
        }
        else
        {
            // For max > min the result is in [min, max). Example: Range(3, 10) gives 3 + (n % 7),
            // so 3 to 9.
            return (int)(min + (_Next() % (max - min)));
        }
    }

    /// <summary>
    /// 获取（0, max）之间的随机值
    /// </summary>
    /// <param name="max">最大值</param>
    public static float Next(float max)
    {
        return Range(0f, max);
    }

    /// <summary>
    /// 获取（min, max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static float Next(float min, float max)
    {
        return Range(min, max);
    }

    /// <summary>
    /// 获取（0, max）之间的随机值
    /// </summary>
    /// <param name="max">最大值</param>
    public static int Next(int max)
    {
        return Range(0, max);
    }

    /// <summary>
    /// 获取（min, max）之间的随机值
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    public static int Next(int min, int max)
    {
        return Range(min, max);
    }

    /// <summary>
    /// 获取（0， int.MaxValue）之间的随机值
    /// </summary>
    public static int Next()
    {
        // The largest possible result is int.MaxValue - 1.
        return Range(0, int.MaxValue);
    }

    /// <summary>
    /// 随机返回数组中的一个元素
    /// </summary>
    /// <returns>The bytes.</returns>
    /// <param name="bytes">Bytes.</param>
    public static byte NextBytes(byte[] bytes)
    {
        // An empty array gives index 0 and throws.
        return bytes[Range(0, bytes.Length)];
    }

    /// <summary>
    /// 返回（0，1）之间的随机值
    /// </summary>
    public static float NextDouble()
    {
        return value;
    }

    /// <summary>
    /// 重置随机种子
    /// </summary>
    public static void ResetSeed()
    {
        seed = System.Convert.ToInt32(537921554);
    }
}
