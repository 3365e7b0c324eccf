// The device start, a stand-in of the Android host and not the real thing: it starts the app's
// MainLauncher activity on the device stand-in and lets a person use the app from the terminal.
// Usage: Device [--tablet] [--data FOLDER]; commands: tap N, back, wait SECONDS, rotate, home, quit.
using System;
using System.Globalization;
using System.Reflection;
using Android.StandIn;

bool tablet = Array.IndexOf(args, "--tablet") >= 0;
int data = Array.IndexOf(args, "--data");
Device.Echo = true;
Device.Start(Assembly.Load("TakuzuAndroid"), tablet, data >= 0 ? args[data + 1] : "device-data");
Console.WriteLine("Commands: tap N, back, wait SECONDS, rotate, home, quit");
while (!Device.Finished)
{
	Console.Write(Device.Screen());
	Console.Write("> ");
	string[] words = (Console.ReadLine() ?? "quit").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
	string command = words.Length > 0 ? words[0] : "";
	if (command == "quit") break;
	else if (command == "tap" && words.Length > 1 && int.TryParse(words[1], out int number)) Device.Tap(number);
	else if (command == "back") Device.Back();
	else if (command == "wait" && words.Length > 1 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds)) Device.Wait(seconds);
	else if (command == "rotate") Device.Rotate();
	else if (command == "home") Device.Home();
	else Console.WriteLine("Commands: tap N, back, wait SECONDS, rotate, home, quit");
	Device.Wait(0.1);
}
Device.Quit();
