/*
 * Gives scripts a console.log that writes one line to standard output.
 */
using System;

#nullable enable
namespace Torlador.Melbetro.Template
{
    static class MyConsole
    {
        public static void log(string data)
        {
            Console.WriteLine(data);
        }
    }
}
