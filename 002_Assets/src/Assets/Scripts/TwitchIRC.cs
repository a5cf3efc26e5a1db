// The Twitch chat client: IRC over TCP to server:port (Twitch's chat server unless set), joins the options' room once Twitch is on and passes chat messages to TwitchChat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class TwitchIRC : MonoBehaviour
{
    public GameManager myGameManager;
    public string server = "irc.chat.twitch.tv";
    public int port = 6667;
    public ChatEvent newChatMessageEvent = new ChatEvent();
    TcpClient myClient;
    /// <summary>
    /// Filled by the reader thread and drained in Update; its lock also guards myError.
    /// </summary>
    Queue<Chatter> allReceived = new Queue<Chatter>();
    string myError;
    bool hasStarted;
    /// <summary>
    /// Unlike hasStarted, never reset, so the TwitchChat listener is added once even if the client
    /// reconnects after a disable.
    /// </summary>
    bool hasListener;

    public class ChatEvent
    {
        List<Action<Chatter>> allListeners = new List<Action<Chatter>>();

        public void AddListener(Action<Chatter> _listener)
        {
            allListeners.Add(_listener);
        }

        public void Invoke(Chatter _chatter)
        {
            foreach (Action<Chatter> listener in allListeners)
            {
                listener(_chatter);
            }
        }
    }

    void Update()
    {
        // Connects once per enable, only after the save has Twitch on; OnDisable clears hasStarted
        // so re-enabling connects again.
        if (!hasStarted && myGameManager && myGameManager.mySaveManager.twitchOn)
        {
            hasStarted = true;
            TwitchChat chat = GetComponentInParent<TwitchChat>();
            if (chat && !hasListener)
            {
                hasListener = true;
                chat.AddListener();
            }
            Connect(myGameManager.mySaveManager.twitchOAuth, myGameManager.mySaveManager.twitchRoom);
        }
        lock (allReceived)
        {
            // Messages reach listeners on the main thread, in arrival order.
            while (allReceived.Count > 0)
            {
                newChatMessageEvent.Invoke(allReceived.Dequeue());
            }
            if (myError != null)
            {
                print("TWITCH IRC ERROR: " + myError);
                myError = null;
                if (myGameManager && myGameManager.myTwitchUI)
                {
                    myGameManager.myTwitchUI.errorIcon.SetActive(true);
                }
            }
        }
    }

    void OnDisable()
    {
        TcpClient client = myClient;
        // Cleared before Close so the reader thread's failing read sees a different client and
        // reports no error for this shutdown.
        myClient = null;
        hasStarted = false;
        if (client != null)
        {
            client.Close();
        }
    }

    void Connect(string _oauth, string _room)
    {
        // Room names are used in lower case: " MyRoom " becomes "myroom"; an empty room only sets
        // the error, which Update shows.
        string room = (_room ?? "").Trim().ToLower();
        if (room == "")
        {
            myError = "no twitch room set";
            return;
        }
        string pass = (_oauth ?? "").Trim();
        TcpClient client = new TcpClient();
        myClient = client;
        // A token without the prefix gets it: "abc" is sent as "oauth:abc".
        Thread reader = new Thread(() => Run(client, pass.StartsWith("oauth:") ? pass : "oauth:" + pass, room));
        // Background, so the blocking connect and reads never hold up a frame or keep the process
        // alive.
        reader.IsBackground = true;
        reader.Start();
    }

    void Run(TcpClient _client, string _pass, string _room)
    {
        try
        {
            _client.Connect(server, port);
            StreamReader reader = new StreamReader(_client.GetStream());
            StreamWriter writer = new StreamWriter(_client.GetStream());
            writer.NewLine = "\r\n";
            writer.AutoFlush = true;
            writer.WriteLine("PASS " + _pass);
            // The room name doubles as the login nick; the tags capability makes lines start with
            // @tags, which Parse strips.
            writer.WriteLine("NICK " + _room);
            writer.WriteLine("CAP REQ :twitch.tv/tags");
            writer.WriteLine("JOIN #" + _room);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("PING"))
                {
                    // Keeps the connection alive: "PING :x" is answered "PONG :x".
                    writer.WriteLine("PONG" + line.Substring(4));
                    continue;
                }
                Chatter chatter = Parse(line);
                if (chatter != null)
                {
                    lock (allReceived)
                    {
                        allReceived.Enqueue(chatter);
                    }
                }
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException || e is InvalidOperationException)
        {
            lock (allReceived)
            {
                // Errors from a client that OnDisable or a newer Connect replaced are dropped.
                if (myClient == _client)
                {
                    myError = e.Message;
                }
            }
        }
    }

    // "@tags :nick!user@host PRIVMSG #room :text"; the display-name tag names the sender, else the nick
    static Chatter Parse(string _line)
    {
        string tags = "";
        if (_line.StartsWith("@"))
        {
            // A tags block ends at the first space; a line with tags but no space is not a chat
            // message.
            int space = _line.IndexOf(' ');
            if (space < 0)
            {
                return null;
            }
            tags = _line.Substring(1, space - 1);
            _line = _line.Substring(space + 1);
        }
        int command = _line.IndexOf(" PRIVMSG #");
        // The text starts after the first " :" following the command, so colons inside the message
        // stay in it.
        int text = command < 0 ? -1 : _line.IndexOf(" :", command);
        if (!_line.StartsWith(":") || text < 0)
        {
            return null;
        }
        Chatter chatter = new Chatter();
        chatter.message = _line.Substring(text + 2);
        // ":bob!bob@host PRIVMSG" gives the nick "bob"; the line must start with ':' so command is
        // at least 1.
        chatter.tags.displayName = _line.Substring(1, command - 1).Split('!')[0];
        foreach (string tag in tags.Split(';'))
        {
            // Taken past the 13-character key only, so an empty display-name keeps the nick.
            if (tag.StartsWith("display-name=") && tag.Length > 13)
            {
                chatter.tags.displayName = tag.Substring(13);
            }
        }
        return chatter;
    }
}
