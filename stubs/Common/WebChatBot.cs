// Stand-in for the web chat bot service: no network, it records the exchange and answers from the
// message itself.
using System.Collections.Generic;

namespace Common.ChatBot
{
    public static class WebChatBot
    {
        public static List<string> conversation = new List<string>();

        public static string Talk(string speaker, string message)
        {
            string answer = message.TrimEnd().EndsWith("?") ? $"Good question, {speaker}." : $"{speaker}, you said: {message}";
            conversation.Add($"{speaker}: {message}");
            conversation.Add($"bot: {answer}");
            return answer;
        }
    }
}
