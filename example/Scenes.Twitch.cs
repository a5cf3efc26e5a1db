// The main scene's parts for Twitch and the chatbot: the Twitch controller the PC instantiates (TwitchChat with its TwitchIRC client, pointed at
// the start's stand-in chat server once `<twitch>` has started it), the vote bars' canvas, and a hidden word on the crypt's start tile
// ("chat") whose Cryptmaster script starts the chatbot's microphone.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildTwitch(GameManager _gm)
    {
        BuildTwitchVotes(_gm);
        BuildChatbot(_gm);
    }

    // TWITCH: chat always votes; a round's countdown runs two seconds from its first vote, then the top word is typed.
    static void BuildTwitchVotes(GameManager _gm)
    {
        _gm.GetComponentInChildren<MenuManager>().allPlatforms[0].doesAllowTwitch = true;
        _gm.saveManagerPrefab.GetComponent<SaveManager>().twitchRoom = "cryptmaster";
        TwitchChat chat = (TwitchChat)Prefab("TWITCHCONTROLLER", typeof(TwitchChat)).GetComponent(typeof(TwitchChat));
        chat.myIRC = (TwitchIRC)Child(chat.gameObject, "TWITCHIRC", typeof(TwitchIRC));
        if (TwitchChatServer.IsRunning)
        {
            chat.myIRC.server = TwitchChatServer.host;
            chat.myIRC.port = TwitchChatServer.port;
        }
        chat.alwaysAllowVote = true;
        chat.countdownSpeed = 2f;
        chat.maxVotesVisible = 5;
        chat.textOffsetter = 30f;
        TwitchText bar = (TwitchText)Prefab("TWITCHTEXT", typeof(TwitchText)).GetComponent(typeof(TwitchText));
        bar.myTextObj = (TextMeshProUGUI)Child(bar.gameObject, "twitchVote", typeof(TextMeshProUGUI));
        bar.myPercentObj = (TextMeshProUGUI)Child(bar.gameObject, "twitchPercent", typeof(TextMeshProUGUI));
        chat.twitchTextPrefab = bar.gameObject;
        _gm.twitchManagerPrefab = chat.gameObject;
        // TwitchUI hides its own object on Start: the panel it drives lives on a canvas of its own.
        TwitchUI ui = _gm.GetComponentInChildren<TwitchUI>();
        GameObject canvas = new GameObject("TWITCH_CANVAS");
        ui.slideContainer = Child(canvas, "SLIDE", typeof(RectTransform)).gameObject;
        ui.twitchTextContainer = Child(ui.slideContainer, "VOTES", typeof(RectTransform)).gameObject;
        ui.optionMount = Child(ui.twitchTextContainer, "OPTIONMOUNT", typeof(RectTransform)).gameObject;
        ui.countdownImg = (UnityEngine.UI.Image)Child(ui.slideContainer, "COUNTDOWN", typeof(UnityEngine.UI.Image));
        ui.voteImage = (UnityEngine.UI.Image)Child(ui.slideContainer, "VOTE", typeof(UnityEngine.UI.Image));
        ui.errorIcon = Child(ui.slideContainer, "ERROR", typeof(RectTransform)).gameObject;
        ((TextMeshProUGUI)Child(ui.errorIcon, "twitchError", typeof(TextMeshProUGUI))).text = "TWITCH OFFLINE";
        ui.errorIcon.SetActive(false);
    }

    // CHATBOT: typing "chat" on the start tile runs a script whose first step starts the microphone; leaving it (Escape) goes on at "bye".
    static void BuildChatbot(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        CryptmasterScript talk = Script(cm, "chatbot", 0f);
        talk.progressFailStep = "bye";
        talk.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "listen", eventStrings = { "chatbot/true" } });
        talk.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "bye", closeOnAudioEnd = true, eventStrings = { "print/THE CRYPTMASTER STOPS LISTENING" } });
        LevelNode start = cm.allLoadableLevels.Find(_l => _l.levelName == "crypt").startNode;
        start.hiddenWord = "chat";
        start.hiddenWordScript = talk;
    }
}
