/*
 * Console entry point: builds the scene, steps FramesAfter frames, prints the full screen and the
 * help, then passes each input line to Commands.Run until quit is requested or input ends.
 */
using System;
using System.Text;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// 启动程序：建场景，走到首界面，然后一行一行读命令，打印画面的变化。
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            Scene.Build();
            Commands.Frames(Commands.FramesAfter);
            Console.Write(Commands.Run("look"));
            Console.WriteLine(Commands.Help);
            string line;
            while (!Host.QuitRequested && (line = Prompt()) != null)
            {
                Console.Write(Commands.Run(line));
            }
        }

        static string Prompt()
        {
            // No prompt is written when input is piped, so a scripted transcript shows only
            // output.
            if (!Console.IsInputRedirected)
            {
                Console.Write("> ");
            }
            return Console.ReadLine();
        }
    }
}
