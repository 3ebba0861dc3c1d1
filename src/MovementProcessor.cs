/*
 * Keeps per-netId recordings of motion samples and scores an attempt against a stored reference.
 * StartRecording opens a fresh list for a netId, AddSample appends only while that netId is open,
 * and StopRecording closes it and either keeps it as the reference, resampled at a fixed 20 ms
 * step, or resamples the attempt, finds the time shift with the lowest weighted mean squared error
 * against the reference, and maps that error to a score from 0 to 100. Test and LoadMovement
 * replay two comma-separated files through the same calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ResampleExtension;

using UnityEngine.Networking;
using System.IO;

public class MovementProcessor : Singleton<MovementProcessor>
{
    protected MovementProcessor() {
        movements = new Dictionary<NetworkInstanceId, LinkedList<MovementSample>>();
        recording = new Dictionary<NetworkInstanceId, bool>();
    }

    public void AddSample(NetworkInstanceId netId, UnityEngine.Vector3 acceleration, UnityEngine.Vector3 orientation, float deltaTime, DateTime time)
    {
        // Samples for a netId never started, or already stopped, are dropped.
        if (!recording.ContainsKey(netId) || recording[netId] == false)
            return;
        if (!movements.ContainsKey(netId))
            movements[netId] = new LinkedList<MovementSample>();

        MovementSample ms = new MovementSample()
        {
            acceleration = acceleration,
            orientation = orientation,
            deltaTime = deltaTime,
            time = time
        };

        movements[netId].AddLast(ms);

        UnityEngine.Debug.Log(String.Format("{0} {1} {2} {3} {4}", netId, acceleration, orientation, deltaTime, time));
    }

    public void StartRecording(NetworkInstanceId netId)
    {
        if (!recording.ContainsKey(netId))
            recording[netId] = false;
        // Starting twice without a stop throws; a successful start discards any earlier samples
        // for the netId.
        if (recording[netId])
            throw new Exception("Already recording");
        recording[netId] = true;
        movements[netId] = new LinkedList<MovementSample>();
    }

    public int StopRecording(NetworkInstanceId netId, bool saveAsTestMovement)
    {
        // The indexer throws if StartRecording was never called for this netId.
        if (!recording[netId])
            throw new Exception("Not recording");
        recording[netId] = false;
        // Returns -1 after storing a reference, -2 when there is no reference yet, otherwise a
        // score of 0 to 100.
        if (saveAsTestMovement)
        {
            this.testMovement = movements[netId];
            // The reference is resampled once here, so later comparisons reuse it.
            this.resampledTestMovement = new List<MovementSample>(Resample(testMovement));
            return -1;
        }
        else if (testMovement != null)
        {
            Pair<float, float> MSE = CompareMSE(resampledTestMovement, movements[netId]);
            return CalcScore(MSE);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Got new movement but have no test data to compare");
            return -2;
        }
    }

    private IEnumerable<MovementSample> Resample(LinkedList<MovementSample> movement)
    {
        // Range runs from the first to the last sample's timestamp; the first lambda gives each
        // sample's time, and the second builds a sample at curDate by linear interpolation between
        // two given samples at fraction t.
        return ResampleExt.Resample(movement, movement.First.Value.time, movement.Last.Value.time, resampleTimeInterval,
            (MovementSample data) => { return data.time; },
            (DateTime curDate, MovementSample data1, MovementSample data2, double t) =>
            {
                return new MovementSample()
                {
                    time = curDate,
                    acceleration = UnityEngine.Vector3.Lerp(data1.acceleration, data2.acceleration, (float)t),
                    orientation = UnityEngine.Vector3.Lerp(data1.orientation, data2.orientation, (float)t),
                    deltaTime = UnityEngine.Mathf.Lerp(data1.deltaTime, data2.deltaTime, (float)t)
                };
            });
    }

    private Pair<float, float> CompareMSE(List<MovementSample> resampledTest, LinkedList<MovementSample> attemptMovement)
    {
        List<MovementSample> resampledAttempt = new List<MovementSample>(Resample(attemptMovement));

        Pair<float, float> MSE = new Pair<float, float>(float.MaxValue, float.MaxValue);
        // MaxValue * 1 + MaxValue * 0.5 overflows to positive infinity, so the first shift with a
        // finite score replaces it.
        float WeightedScore = MSE.First * weightMSE.First + MSE.Second * weightMSE.Second;
        int bestShift = -1;
        // Shifts run from -50 to 50 in steps of 5, 21 trials; at 20 ms per resampled sample that
        // spans about one second either way.
        for (int shift = -maxShiftWhenMatchShifting; shift <= maxShiftWhenMatchShifting; shift += samplesToSkipWhenMatchShifting)
        {
            Pair<float, float> curMSE = new Pair<float, float>(0, 0);
            int count = 0;
            int i = 0;
            int j = shift;
            // A negative shift starts the reference later: shift -10 compares test[10] with
            // attempt[0]; a positive shift skips that many attempt samples.
            if (j < 0)
            {
                i = -j;
                j = 0;
            }
            // Only the overlapping stretch of the two sequences is summed.
            for (; i < resampledTest.Count && j < resampledAttempt.Count; ++i, ++j)
            {
                curMSE.First += (resampledTest[i].acceleration - resampledAttempt[j].acceleration).sqrMagnitude;
                curMSE.Second += (resampledTest[i].orientation - resampledAttempt[j].orientation).sqrMagnitude;
                ++count;
            }
            // Each error is averaged over the overlap before weighting, so shifts with shorter
            // overlaps are not favoured by size alone.
            float curScore = curMSE.First / count * weightMSE.First + curMSE.Second / count * weightMSE.Second;
            if (curScore < WeightedScore)
            {
                bestShift = shift;
                WeightedScore = curScore;
                // The pair returned holds the unweighted mean errors of the best shift.
                MSE.First = curMSE.First / count;
                MSE.Second = curMSE.Second / count;
            }
        }

        UnityEngine.Debug.Log(String.Format("CompareMSE {0} {1} {2}", MSE.First, MSE.Second, bestShift));

        return MSE;
    }

    private int CalcScore(Pair<float, float> MSE)
    {
        // Weighted mean with weights 1 and 0.5: errors 0.06 and 0.09 give (0.06 + 0.045) / 1.5 =
        // 0.07.
        float WeightedScore = (MSE.First * weightMSE.First + MSE.Second * weightMSE.Second) / (weightMSE.First + weightMSE.Second);
        if (WeightedScore <= fullScoreMSE)
            return fullScore;
        if (WeightedScore >= zeroScoreMSE)
            return 0;
        // Linear between 0.03 (100) and 0.2 (0), truncated: 0.07 gives (0.13 / 0.17) * 100 =
        // 76.47, so 76.
        return (int)((zeroScoreMSE - WeightedScore) / (zeroScoreMSE - fullScoreMSE) * fullScore);
    }

    public void Test()
    {
        LinkedList<MovementSample> m1 = LoadMovement(@"c:\temp\move1.csv");
        LinkedList<MovementSample> m2 = LoadMovement(@"c:\temp\move2.csv");

        NetworkInstanceId id1 = new NetworkInstanceId(10);
        StartRecording(id1);
        foreach(MovementSample m in m1)
        {
            AddSample(id1, m.acceleration, m.orientation, m.deltaTime, m.time);
        }
        // The reference goes in first, since scoring with false needs it.
        StopRecording(id1, true);

        NetworkInstanceId id2 = new NetworkInstanceId(11);
        StartRecording(id2);
        foreach (MovementSample m in m2)
        {
            AddSample(id2, m.acceleration, m.orientation, m.deltaTime, m.time);
        }
        StopRecording(id2, false);
    }

    private LinkedList<MovementSample> LoadMovement(string filePath)
    {
        var res = new LinkedList<MovementSample>();

        using StreamReader sr = new StreamReader(File.OpenRead(filePath));
       
        while (!sr.EndOfStream)
        {
            var line = sr.ReadLine();
            // Column 0 is ignored; columns 1 to 3 are acceleration, 4 to 6 orientation, 7
            // deltaTime, 8 time in seconds.
            var values = line.Split(',');
            
            var ms = new MovementSample();
            ms.acceleration = new UnityEngine.Vector3(float.Parse(values[1]), float.Parse(values[2]), float.Parse(values[3]));
            ms.orientation = new UnityEngine.Vector3(float.Parse(values[4]), float.Parse(values[5]), float.Parse(values[6]));
            ms.deltaTime = float.Parse(values[7]);
            // Seconds become whole milliseconds, then seconds plus milliseconds on a fixed day:
            // 1.2345 gives 1234 ms, so 1 s and 234 ms. DateTime accepts only 0 to 59 seconds, so
            // 60 or more throws.
            int milliseconds = (int)(float.Parse(values[8]) * 1000.0f);
            ms.time = new DateTime(2016, 1, 1, 0, 0, milliseconds / 1000, milliseconds % 1000);
            res.AddLast(ms);
        }

        return res;
    }

    /// <summary>
    /// orientation holds the second vector passed to AddSample; from MovementCollector that is
    /// Input.acceleration.
    /// </summary>
    public class MovementSample
    {
        public UnityEngine.Vector3 acceleration;
        public UnityEngine.Vector3 orientation;
        public float deltaTime;
        public DateTime time;
    };

    private Dictionary<NetworkInstanceId, LinkedList<MovementSample>> movements;
    private Dictionary<NetworkInstanceId, bool> recording;
    private LinkedList<MovementSample> testMovement = null;
    private List<MovementSample> resampledTestMovement = null;

    /// <summary>
    /// Scoring settings: 20 ms resample step, shift step and range in resampled samples, error
    /// weights, the error bounds for full and zero score, and the full score.
    /// </summary>
    private TimeSpan resampleTimeInterval = TimeSpan.FromSeconds(0.02f);
    private int samplesToSkipWhenMatchShifting = 5;
    private int maxShiftWhenMatchShifting = 50;
    private Pair<float, float> weightMSE = new Pair<float, float>(1.0f, 0.5f);
    private float fullScoreMSE = 0.03f;
    private float zeroScoreMSE = 0.2f;
    private int fullScore = 100;
}
