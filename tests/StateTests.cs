/*
 * Checks msystem's saved game state and the table lookups on a fresh world. Saved values must read
 * back the same from Memory's cache and, after Forget, from PlayerPrefs. Tables are built into
 * asset bundles from zipped text so that OwlDataAssetManager can search them. The weighted picker
 * is checked by sampling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using OwlDataAssetComponent;
using UnityEngine;
using Xunit;

public class StateTests : WorldTest
{
    public StateTests()
    {
        Forget();
    }

    // Memory outlives a test; forgetting what it holds makes msystem read PlayerPrefs again.
    static void Forget()
    {
        Memory.Instance.LoadUserData = null;
        Memory.Instance.LoadCoolTime = null;
        Memory.Instance.LoadFlowerData = null;
    }

    static AssetBundle Bundle(string table, string text)
    {
        // The archive is opened with leaveOpen, and both using blocks close before ToArray.
        // Closing writes out the complete zip, which must happen before the bytes are read.
        MemoryStream zip = new MemoryStream();
        using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (StreamWriter w = new StreamWriter(archive.CreateEntry(table + ".txt").Open())) w.Write(text);
        return AssetBundle.CreateFromMemoryImmediate(zip.ToArray());
    }

    [Fact]
    public void CoolTimeFromTheServerReadsBackWithItsSeedAndLimitEvenFromPlayerPrefs()
    {
        DateTime now = DateTime.Now;
        // 60 seconds remain out of 600, so the start reads 540 seconds ago and the end 60 seconds
        // ahead. Id 7 reads back as 7, 0, 7, id 1003 as 3, 1, 1003, and id 2005 as 5, 1, 2005.
        msystem.SaveCoolTimeFromServer(5, "60", "600", "7");
        msystem.SaveCoolTimeFromServer(6, "30", "30", "1003");
        msystem.SaveCoolTimeFromServer(25, "0", "0", "2005");
        // The second pass runs after Forget, so it reads the same values from PlayerPrefs.
        for (int pass = 0; pass < 2; pass++)
        {
            string[] pot = msystem.LoadCoolTime(5);
            Assert.InRange((DateTime.Parse(pot[1]) - now).TotalSeconds, -542, -538);
            Assert.InRange((DateTime.Parse(pot[2]) - now).TotalSeconds, 58, 62);
            Assert.Equal(new[] { "7", "0", "7" }, pot[3..]);
            Assert.Equal(new[] { "3", "1", "1003" }, msystem.LoadCoolTime(6)[3..]);
            Assert.Equal(new[] { "5", "1", "2005" }, msystem.LoadCoolTime(25)[3..]);
            Assert.Null(msystem.LoadCoolTime(7));
            Forget();
        }
    }

    [Fact]
    public void FlowerSavedThenChangedReadsBackEvenFromPlayerPrefs()
    {
        // A flower that was never saved reads back with 0 as its key and its id in the second
        // field.
        string[] weed = msystem.LoadFlowerTime("3");
        Assert.Equal(new[] { "0", "3" }, weed[..2]);
        Assert.Equal("0", weed[3]);
        msystem.SaveFlowerTime("k3", "3", "2030-01-01 10:00:00", 7, 0, 1, "600");
        Assert.Equal(new[] { "k3", "3", "2030-01-01 10:00:00", "7", "0", "1", "600" }, msystem.LoadFlowerTime("3")[..7]);
        // Change takes its fields in a different order: the 300 given right after the time comes
        // back last, after 12, 1 and 2.
        msystem.ChangeFlowerTime("k3", "3", "2030-01-01 09:00:00", 300, 12, 1, 2, "2030-01-01 10:00:00");
        Forget();
        Assert.Equal(new[] { "k3", "3", "2030-01-01 09:00:00", "12", "1", "2", "300" }, msystem.LoadFlowerTime("3")[..7]);
    }

    [Fact]
    public void MoneyAndStarsAreAddedAndSubtractedAndKept()
    {
        msystem.SaveUserData(new int[] { 0, 1000, 10, 0, 0, 0, 0, 0, 5, 0 });
        // True adds and false subtracts: 1000 plus 250 gives 1250 and 10 minus 3 gives 7, while
        // index 8 keeps its 5.
        msystem.ChangeUserData(1, 250, true);
        msystem.ChangeUserData(2, 3, false);
        Forget();
        int[] data = msystem.LoadUserData();
        Assert.Equal(1250, data[1]);
        Assert.Equal(7, data[2]);
        Assert.Equal(5, data[8]);
    }

    [Fact]
    public void TableRowsAreFoundByAColumn()
    {
        // The first row names the columns. Matching rows are numbered from 0 in match order, so Al
        // and Cy come back as 0 and 1, and no match gives null.
        OwlDataAssetManager.Instance.UpdateDB(Bundle("db_test", "id\tname\tgroup\r\n1\tAl\tx\r\n2\tBo\ty\r\n3\tCy\tx\r\n"), "db_test");
        Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData("db_test", "group", "x");
        Assert.Equal(new[] { 0, 1 }, rows.Keys);
        Assert.Equal("Al", rows[0]["name"]);
        Assert.Equal("Cy", rows[1]["name"]);
        Assert.Null(OwlDataAssetManager.Instance.FindData("db_test", "group", "z"));
    }

    [Fact]
    public void TextComesFromTheBundleTableElseFromTheResourceTable()
    {
        Assert.Equal("OK", msystem.TextLoad(3));
        // Before the bundle, id 3 comes from the resource table. The bundle table holds only id 3,
        // so id 4 still falls back to the resource table.
        OwlDataAssetManager.Instance.UpdateDB(Bundle("db_text", "id\ttext\n3\tConfirm\n"), "db_text");
        Assert.Equal("Confirm", msystem.TextLoad(3));
        Assert.Equal("Close", msystem.TextLoad(4));
    }

    [Fact]
    public void WeightedPickFollowsTheWeightsAndNeverGivesAZeroWeight()
    {
        // Only the positive weights count, 2 + 1 + 1 = 4, so "a" should come up about 2000 times
        // in 4000. Zero and negative weights never come up, and an all-zero picker gives null.
        ProbCalc2 pick = new ProbCalc2(new[] { "a", "zero", "b", "less", "c" }, new[] { 2, 0, 1, -1, 1 });
        Dictionary<string, int> counts = new Dictionary<string, int>();
        for (int i = 0; i < 4000; i++)
        {
            string id = pick.GetNext();
            counts[id ?? "null"] = counts.GetValueOrDefault(id ?? "null") + 1;
        }
        Assert.Equal(new[] { "a", "b", "c" }, new SortedSet<string>(counts.Keys));
        Assert.InRange(counts["a"], 1800, 2200);
        Assert.Null(new ProbCalc2(new[] { "a" }, new[] { 0 }).GetNext());
    }
}
