// Starts the game: the screen after the first second, then a command a line from standard input.
System.Console.Write(Host.Start());
for (string line; (line = System.Console.ReadLine()?.Trim()) != null && line != "quit";)
    System.Console.Write(Host.Run(line));
