/*
 * Drives a started game through its Twitch chat vote and its microphone chatbot by typing scripted
 * input, then checks screen text, the log and component state. The vote test turns the Twitch
 * option on in a copy of the language file before the game starts, and the listener log line
 * confirms the change took effect; the microphone test keeps the default file. Dispose stops the
 * chat server before the base teardown runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Twitch votes from the stand-in chat server, and the chatbot's microphone.
public class TwitchTests : GameTest, IDisposable
{
    public new void Dispose()
    {
        // Stops the chat server first, then the base teardown runs; the vote test starts the
        // server with the twitch input.
        TwitchChatServer.Stop();
        base.Dispose();
    }

    [Fact]
    public void ChatWordsAreCountedAsVotesAndTheTopWordIsTyped()
    {
        string options = File.ReadAllText(Path.Combine(Scenes.dataFolder, "Language_UNI.txt"));
        // Only the copy under myData is changed; the shipped file in the data folder keeps its
        // False flag.
        File.WriteAllText(Path.Combine(myData, "Language_UNI.txt"), options.Replace("[TWITCH]/False/", "[TWITCH]/True/"));
        Type("<twitch>");
        Type("<wait 900>");
        StartGame();
        Assert.Contains("WARNING: ADDING TWITCH EVENT LISTENER!", allLog);
        // Six messages give three counted votes. Alice's second "open" is not counted as a new
        // vote, carol's "Open!" counts as OPEN, and "crap" and "123" are not counted. So OPEN is
        // 2/3 = 66.7% and LOOK is 1/3 = 33.3%.
        Type("<chat alice: open>", "<chat Alice: open>", "<chat bob: look>", "<chat carol: Open!>", "<chat dave: crap>", "<chat erin: 123>");
        List<string> screen = GameStart.Screen();
        Assert.Equal(new[] { "twitchVote: OPEN", "twitchPercent: 66.7%", "twitchVote: LOOK", "twitchPercent: 33.3%" }, screen.FindAll(_l => _l.StartsWith("twitch")));
        Type("<wait 150>");
        // After the wait, the winning word is on the spell line in lowercase and the vote lines
        // are gone from the screen.
        Assert.Equal("open", string.Concat(UnityEngine.Object.FindObjectOfType<GameManager>().allTypedSpellChars));
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("twitchVote"));
    }

    [Fact]
    public void TheChatbotRecordsWhileSpaceIsHeldAndPlaysItBackUntilEscape()
    {
        Type("<wait 900>");
        StartGame();
        AudioManager audio = UnityEngine.Object.FindObjectOfType<GameManager>().myAudioManager;
        Assert.Equal("irc.chat.twitch.tv", UnityEngine.Object.FindObjectOfType<SaveManager>().myTwitchIRC.server);
        // Holding space before the chat command records nothing, so the microphone clip is still
        // null.
        Type("<space*30>", "<wait 2>");
        Assert.Null(audio.micAudioSource.clip);
        Type("chat", "<enter>", "<wait 60>");
        Assert.Contains("SETTING UP MIC!", allLog);
        // Sixty held frames give a clip of about one second (0.95 to 1.05). It is still playing
        // two frames later and has stopped by the end of the 70-frame wait.
        Type("<space*60>", "<wait 2>");
        Assert.InRange(audio.micAudioSource.clip.length, 0.95f, 1.05f);
        Assert.True(audio.micAudioSource.isPlaying);
        Type("<wait 70>");
        Assert.False(audio.micAudioSource.isPlaying);
        Type("<esc>", "<wait 60>");
        Assert.False(UnityEngine.Object.FindObjectOfType<GameManager>().myMiniGameManager.isChatbotActive);
        Assert.Contains("THE CRYPTMASTER STOPS LISTENING", allLog);
    }
}
