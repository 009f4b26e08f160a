// Starts the game on the login screen and reads the player's commands, one a line.
using System;

Host.Start();
Console.Write(Host.Show());
string line;
while ((line = Console.ReadLine()) != null && Host.Run(line))
{
}
