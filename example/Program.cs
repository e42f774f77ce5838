using System;

// The start: "tap A.B" taps element B of screen A, an empty line only lets time pass. After each line
// one second of game time runs; a tap's first frame is shown on its own, so that what lasts less than
// a second can be read.
var game = new Game(args.Length > 0 ? int.Parse(args[0]) : 4);
var shown = new string[game.Screens.Count];
game.Run(Game.Frame);
Print();
Console.Write("> ");
string line;
while ((line = Console.ReadLine()) != null)
{
    var seconds = 1f;
    if (game.Tap(line))
    {
        game.Run(Game.Frame);
        Print();
        seconds -= Game.Frame;
    }
    game.Run(seconds);
    Print();
    Console.Write("> ");
}

void Print()
{
    for (var i = 0; i < shown.Length; i++)
    {
        var screen = game.Screen(i);
        if (screen != shown[i])
        {
            Console.Write(screen);
            shown[i] = screen;
        }
    }
}
