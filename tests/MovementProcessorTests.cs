using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ResampleExtension;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Scoring, through the one MovementProcessor that the game uses.
/// </summary>
public class MovementProcessorTests
{
    static uint lastId = 1000;
    static int scoreWithoutReference;

    static MovementProcessor Processor
    {
        get { return Singleton<MovementProcessor>.Instance; }
    }

    /// <summary>
    /// Runs when this assembly loads, before any test can save a reference.
    /// </summary>
    [ModuleInitializer]
    internal static void ScoreBeforeAnyReference()
    {
        scoreWithoutReference = Record(new float[] { 0 }, false);
    }

    /// <summary>
    /// Records one sample every 0.02 s, with these accelerations along x, under a new id.
    /// </summary>
    static int Record(float[] accelerations, bool saveAsReference)
    {
        NetworkInstanceId id = new NetworkInstanceId(++lastId);
        Processor.StartRecording(id);
        for (int i = 0; i < accelerations.Length; ++i)
        {
            Processor.AddSample(id, new Vector3(accelerations[i], 0, 0), new Vector3(0, 0, 1), 0.02f, new DateTime(2016, 1, 1).AddSeconds(0.02 * i));
        }
        return Processor.StopRecording(id, saveAsReference);
    }

    [Fact]
    public void AnAttemptWithoutReferenceScoresMinusTwo()
    {
        Assert.Equal(-2, scoreWithoutReference);
    }

    [Theory]
    [InlineData(0f, 100)]
    [InlineData(0.3f, 82)]
    [InlineData(1f, 0)]
    public void ScoreFallsLinearlyBetweenTheBounds(float offset, int score)
    {
        Assert.Equal(-1, Record(new float[20], true));

        Assert.Equal(score, Record(Enumerable.Repeat(offset, 20).ToArray(), false));
    }

    [Fact]
    public void ADelayedRepeatIsAlignedByShifting()
    {
        float[] reference = Enumerable.Range(0, 60).Select(i => (float)(i % 10)).ToArray();
        Record(reference, true);

        Assert.Equal(100, Record(new float[5].Concat(reference).ToArray(), false));
    }

    [Fact]
    public void RecordingTwiceOrStoppingUnstartedThrows()
    {
        NetworkInstanceId id = new NetworkInstanceId(++lastId);
        Processor.StartRecording(id);

        Assert.Equal("Already recording", Assert.Throws<Exception>(() => Processor.StartRecording(id)).Message);
        Assert.ThrowsAny<Exception>(() => Processor.StopRecording(new NetworkInstanceId(++lastId), false));
    }

    [Fact]
    public void ResamplingInterpolatesBetweenNeighbours()
    {
        DateTime start = new DateTime(2016, 1, 1);
        double[][] samples = { new[] { 0.0, 0 }, new[] { 0.03, 3 }, new[] { 0.05, 1 } };

        double[] resampled = samples.Resample(start, start.AddSeconds(0.05), TimeSpan.FromSeconds(0.02), s => start.AddSeconds(s[0]),
            (instant, before, after, t) => new[] { 0, before[1] + (after[1] - before[1]) * t }).Select(s => s[1]).ToArray();

        Assert.Equal(new[] { 0.0, 2, 2 }, resampled, (a, b) => Math.Abs(a - b) < 1e-9);
    }

    [Fact]
    public void TestComparesTheTwoFiles()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string lines = string.Concat(Enumerable.Range(0, 20).Select(i => $"1,{i % 3},0,0,0,0,1,0.02,{0.02 * i}\n"));
        File.WriteAllText(Path.Combine(folder, @"c:\temp\move1.csv"), lines);
        File.WriteAllText(Path.Combine(folder, @"c:\temp\move2.csv"), lines);
        string current = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        try
        {
            Assert.Contains("CompareMSE 0 0 0", GameTests.Output(Processor.Test));
        }
        finally
        {
            Directory.SetCurrentDirectory(current);
        }
    }
}
