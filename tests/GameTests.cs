using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs, through the example's scene and its typed lines; each test starts a new scene.
/// </summary>
public class GameTests : IDisposable
{
    readonly Dictionary<string, GameObject> objects = Program.BuildScene();

    public void Dispose()
    {
        Type("NetworkManager StopNet");
    }

    void Type(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Handle(objects, line);
        }
    }

    bool Enabled(string canvas)
    {
        return objects[canvas].GetComponent<Canvas>().enabled;
    }

    /// <summary>
    /// Another phone's host on a free loopback port, where the manager will connect.
    /// </summary>
    TcpListener Listen()
    {
        TcpListener otherPhone = new TcpListener(IPAddress.Loopback, 0);
        otherPhone.Start();
        objects["NetworkManager"].GetComponent<MyNetworkManager>().networkPort = ((IPEndPoint)otherPhone.LocalEndpoint).Port;
        return otherPhone;
    }

    public static string Output(Action action)
    {
        StringWriter writer = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    [Fact]
    public void HostShowsTheGameWithStartOnly()
    {
        Type("NetworkManager StartHost_");

        Assert.True(Enabled("GameCanvas"));
        Assert.False(Enabled("NetworkCanvas"));
        Assert.NotNull(GameObject.Find("Player(Clone)"));
        Assert.True(objects["StartButton"].activeSelf);
        Assert.False(objects["StopButton"].activeSelf);
    }

    [Fact]
    public void JoinReachesAListeningHostWithoutStart()
    {
        TcpListener otherPhone = Listen();

        Type("NetworkManager SetHostIP 127.0.0.1", "NetworkManager StartClient_");
        otherPhone.Stop();

        Assert.True(Enabled("GameCanvas"));
        Assert.NotNull(GameObject.Find("Player(Clone)"));
        Assert.False(objects["StartButton"].activeSelf);

        // The host has gone: the next frame returns to the connect screen.
        Type("frames 1");
        Assert.True(Enabled("NetworkCanvas"));
        Assert.False(Enabled("GameCanvas"));
    }

    [Fact]
    public void JoinWhereNoHostListensStaysOnTheConnectScreen()
    {
        Listen().Stop();

        Type("NetworkManager SetHostIP 127.0.0.1", "NetworkManager StartClient_");

        Assert.True(Enabled("NetworkCanvas"));
        Assert.False(Enabled("GameCanvas"));
        Assert.Null(GameObject.Find("Player(Clone)"));
    }

    [Theory]
    [InlineData("NetworkManager StartHost_", "NetworkManager StopNet")]
    [InlineData("NetworkHUD StartHost", "NetworkHUD StopNet")]
    public void LeaveReturnsToTheConnectScreenAndFreesThePort(string host, string leave)
    {
        Type(host, leave);

        Assert.True(Enabled("NetworkCanvas"));
        Assert.False(Enabled("GameCanvas"));
        Assert.Null(GameObject.Find("Player(Clone)"));
        TcpListener again = new TcpListener(IPAddress.Any, 7777);
        again.Start();
        again.Stop();

        // Hosting again gives a round its Stop button.
        Type(host, "Player GuruStart");
        Assert.True(objects["StopButton"].activeSelf);
    }

    [Fact]
    public void RoundsScoreTheRepeatAgainstTheReference()
    {
        Image indicator = objects["IndicatorPanel"].GetComponent<Image>();
        Type("NetworkManager StartHost_", "sensor 0.5 0 0 0 0 1", "Player GuruStart");
        Assert.Equal(Color.blue, indicator.color);
        Assert.False(objects["StartButton"].activeSelf);
        Assert.True(objects["StopButton"].activeSelf);

        Type("frames 60", "Player GuruStop");
        Assert.Equal(Color.green, indicator.color);

        Type("frames 60", "Player GuruStop");
        Assert.Equal(Color.red, indicator.color);
        Assert.Equal("100", objects["ScoreText"].GetComponent<Text>().text);
        Assert.True(objects["StartButton"].activeSelf);
        Assert.False(objects["StopButton"].activeSelf);
        Assert.NotNull(objects["BackgroundPanel"].GetComponent<Image>().sprite);

        Type("Player GuruStart", "frames 60", "sensor 0 0.5 0 0 0 1", "Player GuruStop", "frames 60", "Player GuruStop");
        Assert.InRange(int.Parse(objects["ScoreText"].GetComponent<Text>().text), 100, 199);
    }

    [Fact]
    public void StopWhileIdleChangesNothing()
    {
        Type("NetworkManager StartHost_");
        string screen = Program.Screen(objects);

        Type("Player GuruStop");

        Assert.Equal(screen, Program.Screen(objects));
    }

    [Fact]
    public void ReadingsAreKeptOnlyWhileRecording()
    {
        Type("NetworkManager StartHost_", "sensor 1 2 3 4 5 6");

        Assert.DoesNotContain("(1.0, 2.0, 3.0) (4.0, 5.0, 6.0)", Output(() => Type("frames 3")));
        Assert.Contains("(1.0, 2.0, 3.0) (4.0, 5.0, 6.0)", Output(() => Type("Player GuruStart")));
    }

    [Fact]
    public void BackQuitsAndEndsTheLoop()
    {
        Console.SetIn(new StringReader("key Escape\nNetworkManager StartHost_\n"));

        Output(Program.Main);

        Assert.True(Engine.hasQuit);
        Assert.Null(GameObject.Find("Player(Clone)"));
    }
}
