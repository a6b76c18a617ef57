/*
 * Sends the mob's greeting to WebChatBot and keeps the answer.
 */
using Common.ChatBot;
using UnityEngine;

public class Chattable : MonoBehaviour
{
    public string greeting = "Hello!";
    public string lastAnswer;

    public void OnTalkClicked()
    {
        // The "(Clone)" suffix is stripped from the object's name, so "Dog(Clone)" is sent as
        // "Dog".
        lastAnswer = WebChatBot.Talk(name.Replace("(Clone)", string.Empty), greeting);
    }
}
