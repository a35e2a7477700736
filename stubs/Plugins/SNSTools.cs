// Stand-in of the outside posting plug-in: prints the message it would post to Twitter.
using System;

public static class SNSTools
{
	public static void PostTwitter(string message) { Console.WriteLine("SNSTools: PostTwitter " + message); }
}
