// Starts the game as the phone's player would and reads commands, one a line, from standard input.
using System;

Host.Boot();
string line;
while ((line = Console.ReadLine()) != null && Host.Exec(line, Console.Out))
{
}
