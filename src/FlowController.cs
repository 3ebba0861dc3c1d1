/*
 * Runs the round loop of a movement-copying game from the player objects: the host's local player
 * records a reference movement under its own netId, then records a second movement under the same
 * netId and scores it against the first. Start binds scene objects by name and, on the server's
 * local player, stores that instance in the static main and sets the static state to WaitGuru.
 * GuruStart and GuruStop forward to main when called on another instance, move through the three
 * states, call MovementProcessor, and use ClientRpc calls to colour the indicator on clients. The
 * summed score is a SyncVar whose hook writes it into ScoreText.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class FlowController : NetworkBehaviour {
    /// <summary>
    /// WaitGuru waits for a round to start, GuruRecording captures the reference movement, and
    /// Playing captures the attempt that is scored.
    /// </summary>
    private enum States
    {
        WaitGuru,
        GuruRecording,
        Playing
    }
    public GameObject GuruStartButton;
    public GameObject GuruStopButton;
    public Text ScoreText;
    public SyncScript Sync;
    public Image IndicatorPanel;
    public Sprite[] backgrounds;
    public Image BackgroundPanel;
    public AudioClip StartAudio;
    public AudioClip StopAudio;
    public GameObject SyncObjectPrefab;
    System.Random rnd = new System.Random();
    NetworkIdentity ident;

    /// <summary>
    /// Static, so every FlowController in the process shares main and state; only the server's
    /// local player sets them.
    /// </summary>
    static FlowController main;
    static States state;
    /// <summary>
    /// Changed only on the server; the new value replicates to clients and ScoreChange runs there
    /// with it.
    /// </summary>
    [SyncVar(hook = "ScoreChange")]
    int GlobalScore;
    
    // Use this for initialization
    void Start()
    {
        ident = GetComponent<NetworkIdentity>();

        // These lookups replace the Inspector values; GameObject.Find only finds active objects,
        // so the buttons must be active when Start runs.
        GuruStartButton = GameObject.Find("StartButton");    
        GuruStopButton = GameObject.Find("StopButton");
        ScoreText = GameObject.Find("ScoreText").GetComponent<Text>();
        IndicatorPanel = GameObject.Find("IndicatorPanel").GetComponent<Image>();
        BackgroundPanel = GameObject.Find("BackgroundPanel").GetComponent<Image>();
        StartAudio = Resources.Load<AudioClip>("Sounds/StartRitual");
        StopAudio = Resources.Load<AudioClip>("Sounds/FinishLevel");

        if (isLocalPlayer)
        {
            
            if (isServer)
            {
                main = this;
                state = States.WaitGuru;
            }
            // Clients hide the start button, so only the host can begin a round.
            if (!isServer)
            {
                GuruStartButton.SetActive(false);
            }

            GuruStopButton.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
      
    }

    /// <summary>
    /// Shows both buttons again when the local player leaves, as the scene first had them, so that
    /// the next local player's Start can find them.
    /// </summary>
    void OnDestroy()
    {
        if (isLocalPlayer)
        {
            GuruStartButton.SetActive(true);
            GuruStopButton.SetActive(true);
        }
    }

    public void GuruStart()
    {
        // Calls from any other instance are handed to the host's instance, which owns the state
        // and the recording netId.
        if (this != main)
        {
            main.GuruStart();
            return;
        }
        
        state = States.GuruRecording;

        Singleton<MovementProcessor>.Instance.StartRecording(ident.netId);

        GuruStartButton.SetActive(false);
        GuruStopButton.SetActive(true);

        IndicatorPanel.color = Color.blue;
    }

    public void GuruStop()
    {
        if (this != main)
        {
            main.GuruStop();
            return;
        }

        // Stopping the reference must come before StartRecording, which throws if the netId is
        // still recording; StopRecording with true stores the reference and returns -1, which is
        // ignored here.
        if (state == States.GuruRecording)
        {
            Singleton<MovementProcessor>.Instance.StopRecording(ident.netId, true);
            AudioSource.PlayClipAtPoint(StartAudio, Camera.main.transform.position);
            RpcStartMovement();
            Singleton<MovementProcessor>.Instance.StartRecording(ident.netId);

            state = States.Playing;
        }
        else if (state == States.Playing)
        {
            GuruStopButton.SetActive(false);
            AudioSource.PlayClipAtPoint(StopAudio, Camera.main.transform.position);

            RpcStopMovement();

            // The returned score is 0 to 100 and is added to the running total, which triggers
            // ScoreChange on clients.
            int score = Singleton<MovementProcessor>.Instance.StopRecording(ident.netId, false);
            GlobalScore = GlobalScore + score;

            ChangeBackgroundImage();

            GuruStartButton.SetActive(true);

            state = States.WaitGuru;
        }
    }

    private void ChangeBackgroundImage()
    {
        // rnd.Next(Length) gives an index from 0 to Length - 1.
        BackgroundPanel.sprite = backgrounds[rnd.Next(backgrounds.Length)];
    }

    void ScoreChange(int newVal)
    {
        Debug.Log(String.Format("hook, my id {0}, is local {1}, is server {2}", ident.netId, isLocalPlayer, isServer));
        Debug.Log(String.Format("{0} {1} {2} {3}", ScoreText, ScoreText == null ? null : ScoreText.text, GlobalScore, newVal));
        ScoreText.text = newVal.ToString();
    }

    [ClientRpc]
    void RpcNotification(NetworkInstanceId id)
    {
        Debug.Log(String.Format("called id {0}, my id {1}, is local {2}, is server {3}", id, ident.netId, isLocalPlayer, isServer));
        Debug.Log(String.Format("{0} {1} {2}", ScoreText, ScoreText == null ? null : ScoreText.text, GlobalScore));
    }

    [ClientRpc]
    void RpcStartMovement()
    {
        IndicatorPanel.color = Color.green;
    }

    [ClientRpc]
    void RpcStopMovement()
    {
        IndicatorPanel.color = Color.red;
    }

}
