// Stands in for Twitch chat's IRC server: a minimal IRC server on 127.0.0.1 at a free port. It takes a client's PASS / NICK / CAP REQ / JOIN
// (any password), answers PING, and sends the clients that joined a channel only the chat lines it is given (Say), tagged with the
// sender's display-name when the client asked for twitch.tv/tags, each followed by a PING whose PONG says the client has read it.
// Runs only once started; Stop closes it.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class TwitchChatServer
{
    public static string host;
    public static int port;
    static TcpListener myListener;
    static readonly List<Client> allClients = new List<Client>();
    static int saidCount;

    class Client
    {
        public TcpClient socket;
        public StreamWriter writer;
        public string nick = "";
        public string channel;
        public bool hasTags;
        public string lastPong;
    }

    public static bool IsRunning
    {
        get { return myListener != null; }
    }

    public static void Start()
    {
        if (myListener != null)
        {
            return;
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        host = ((IPEndPoint)listener.LocalEndpoint).Address.ToString();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        myListener = listener;
        new Thread(() => Accept(listener)) { IsBackground = true }.Start();
    }

    public static void Stop()
    {
        TcpListener listener = myListener;
        myListener = null;
        if (listener == null)
        {
            return;
        }
        listener.Stop();
        lock (allClients)
        {
            foreach (Client client in allClients)
            {
                client.socket.Close();
            }
            allClients.Clear();
        }
    }

    // A chat line from _user to every joined channel; waits up to two seconds for a client to have joined, and then for each to have read it.
    public static void Say(string _user, string _message)
    {
        SpinWait.SpinUntil(() => { lock (allClients) { return allClients.Exists(_c => _c.channel != null); } }, 2000);
        string nick = _user.ToLower();
        string said = ":said" + ++saidCount;
        List<Client> allJoined;
        lock (allClients)
        {
            allJoined = allClients.FindAll(_c => _c.channel != null);
            foreach (Client client in allJoined)
            {
                string tags = client.hasTags ? "@display-name=" + _user + " " : "";
                Send(client, tags + ":" + nick + "!" + nick + "@" + nick + ".tmi.twitch.tv PRIVMSG #" + client.channel + " :" + _message);
                Send(client, "PING " + said);
            }
        }
        SpinWait.SpinUntil(() => allJoined.TrueForAll(_c => _c.lastPong == "PONG " + said || !_c.socket.Connected), 2000);
    }

    static void Accept(TcpListener _listener)
    {
        try
        {
            while (true)
            {
                TcpClient socket = _listener.AcceptTcpClient();
                Client client = new Client { socket = socket, writer = new StreamWriter(socket.GetStream()) { NewLine = "\r\n", AutoFlush = true } };
                lock (allClients)
                {
                    allClients.Add(client);
                }
                new Thread(() => Read(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException)
        {
        }
        catch (System.ObjectDisposedException)
        {
        }
    }

    static void Read(Client _client)
    {
        try
        {
            StreamReader reader = new StreamReader(_client.socket.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                switch (words[0].ToUpper())
                {
                    case "NICK":
                        _client.nick = words.Length > 1 ? words[1].ToLower() : "";
                        Send(_client, ":tmi.twitch.tv 001 " + _client.nick + " :Welcome, GLHF!");
                        break;
                    case "CAP":
                        _client.hasTags = line.Contains("twitch.tv/tags");
                        Send(_client, ":tmi.twitch.tv CAP * ACK :twitch.tv/tags");
                        break;
                    case "JOIN":
                        lock (allClients)
                        {
                            _client.channel = words.Length > 1 ? words[1].TrimStart('#').ToLower() : null;
                        }
                        Send(_client, ":" + _client.nick + "!" + _client.nick + "@" + _client.nick + ".tmi.twitch.tv JOIN #" + _client.channel);
                        break;
                    case "PING":
                        Send(_client, "PONG" + line.Substring(4));
                        break;
                    case "PONG":
                        _client.lastPong = line;
                        break;
                }
            }
        }
        catch (IOException)
        {
        }
        catch (System.ObjectDisposedException)
        {
        }
        lock (allClients)
        {
            allClients.Remove(_client);
        }
    }

    static void Send(Client _client, string _line)
    {
        try
        {
            lock (_client)
            {
                _client.writer.WriteLine(_line);
            }
        }
        catch (IOException)
        {
        }
        catch (System.ObjectDisposedException)
        {
        }
    }
}
