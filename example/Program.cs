using System;
using UnityEngine;

// Starts the game at the main menu, then takes a step a typed line and prints what the last frame drew
Host.Load(0);
Host.Frame();
Print();
string line;
while((line = Console.ReadLine()) != null)
{
	if(line.Trim() != "")
	{
		Console.WriteLine("> " + line.Trim());
		Host.Step(line.Trim());
		Print();
	}
}

static void Print()
{
	AudioSource.played.ForEach(clip => Console.WriteLine("  sound " + clip));
	AudioSource.played.Clear();
	Engine.drawn.ForEach(drawn => Console.WriteLine("  " + drawn));
}
