/*
 * Holds one cloud sheet row: a display name and up to ten level prices. Prices keeps entries in
 * order up to the first zero or negative one, so 50, 80, 0, 200 yields [50, 80].
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradableCloudData
{
    public string name;
    public int level1;
    public int level2;
    public int level3;
    public int level4;
    public int level5;
    public int level6;
    public int level7;
    public int level8;
    public int level9;
    public int level10;

    public int[] Prices()
    {
        var prices = new List<int>();
        var levels = new[] { level1, level2, level3, level4, level5, level6, level7, level8, level9, level10 };
        foreach (var price in levels)
        {
            if (price <= 0) break;
            prices.Add(price);
        }
        return prices.ToArray();
    }
}
