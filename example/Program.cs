// The start: plays the engine's part for the scripts in src/, on the Unity stand-in in stubs/. It
// builds the scene, then handles one typed line a frame until input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Dictionary<string, GameObject> objects = BuildScene();
        string line;
        while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
        {
            Handle(objects, line);
            Console.WriteLine(Screen(objects));
        }
    }

    /// <summary>
    /// Builds a new scene as Unity's would hold it, the player prefab kept out of it, runs its first
    /// frame, and returns its objects by name.
    /// </summary>
    public static Dictionary<string, GameObject> BuildScene()
    {
        Engine.Reset();
        Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        foreach (string name in new[] { "Main Camera", "NetworkCanvas", "GameCanvas", "StartButton", "StopButton", "ScoreText",
            "IndicatorPanel", "BackgroundPanel", "Player", "NetworkManager", "NetworkHUD" })
        {
            objects[name] = new GameObject(name);
        }
        objects["Main Camera"].AddComponent<Camera>();
        objects["Main Camera"].AddComponent<ExitOnBack>();
        Canvas networkCanvas = objects["NetworkCanvas"].AddComponent<Canvas>();
        Canvas gameCanvas = objects["GameCanvas"].AddComponent<Canvas>();
        objects["ScoreText"].AddComponent<Text>();
        objects["IndicatorPanel"].AddComponent<Image>();
        objects["BackgroundPanel"].AddComponent<Image>();

        GameObject player = objects["Player"];
        Engine.scene.Remove(player);
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<FlowController>().backgrounds = Enumerable.Range(1, 3).Select(i => new Sprite { name = "Background" + i }).ToArray();
        player.AddComponent<MovementCollector>();

        MyNetworkManager manager = objects["NetworkManager"].AddComponent<MyNetworkManager>();
        manager.NetworkCanvas = networkCanvas;
        manager.GameCanvas = gameCanvas;
        manager.playerPrefab = player;
        CustomNetworkHUD hud = objects["NetworkHUD"].AddComponent<CustomNetworkHUD>();
        hud.NetworkMan = manager;
        hud.NetworkCanvas = networkCanvas;
        hud.GameCanvas = gameCanvas;
        Engine.Frame();
        return objects;
    }

    /// <summary>
    /// Handles one typed line, then runs its frames: one, or N for "frames N".
    /// </summary>
    public static void Handle(Dictionary<string, GameObject> objects, string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        Engine.Call(() =>
        {
            switch (words[0])
            {
                case "sensor":
                    float[] readings = words.Skip(1).Select(float.Parse).ToArray();
                    Input.gyro.userAcceleration = new Vector3(readings[0], readings[1], readings[2]);
                    Input.acceleration = new Vector3(readings[3], readings[4], readings[5]);
                    break;
                case "frames":
                    frames = int.Parse(words[1]);
                    break;
                case "key":
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "test":
                    Singleton<MovementProcessor>.Instance.Test();
                    break;
                default:
                    // A UI event, as a button or a field sends it to a public method of a component.
                    MonoBehaviour target = objects[words[0]].GetComponents<MonoBehaviour>().First(c => c.GetType().GetMethod(words[1]) != null);
                    target.GetType().GetMethod(words[1]).Invoke(target, words.Skip(2).ToArray<object>());
                    break;
            }
        });
        for (int i = 0; i < frames && !Engine.hasQuit; ++i)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The screen on one line: the canvas shown, the buttons, the indicator, the score and the
    /// background.
    /// </summary>
    public static string Screen(Dictionary<string, GameObject> objects)
    {
        Sprite background = objects["BackgroundPanel"].GetComponent<Image>().sprite;
        return String.Format("[{0}] start {1}, stop {2}, indicator {3}, score '{4}', background {5}",
            objects["GameCanvas"].GetComponent<Canvas>().enabled ? "GameCanvas" : "NetworkCanvas",
            objects["StartButton"].activeSelf ? "shown" : "hidden",
            objects["StopButton"].activeSelf ? "shown" : "hidden",
            objects["IndicatorPanel"].GetComponent<Image>().color,
            objects["ScoreText"].GetComponent<Text>().text,
            background == null ? "none" : background.name);
    }
}
