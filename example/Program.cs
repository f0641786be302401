// The game's start in a terminal, in place of Unity's player: loads the scene, then reads one command a line
// (click N, click NAME, type TEXT) and prints the screen after each. End of input or Quit ends the run.
using System;

Game game = new Game();
Console.Write(game.Screen());
string line;
while (!game.Quitted && (line = Console.ReadLine()) != null)
{
    string[] command = line.Trim().Split(' ', 2);
    string argument = command.Length > 1 ? command[1] : "";
    if (command[0] == "click")
        game.Click(argument);
    else if (command[0] == "type")
        game.Type(argument);
    else
    {
        Console.WriteLine("Commands: click N (board cell 0 to 80), click NAME (a button or toggle), type TEXT (the name field).");
        continue;
    }
    Console.Write(game.Screen());
}
