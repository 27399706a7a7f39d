// The start: plays the Unity player's part. With no argument it launches the App the way the first scene
// does; with a SCENE argument it opens that scene directly, as the editor does with App.testOpenScene set.
// Then it runs the typed commands (the screen and the input device) until quit or the end of input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Framework
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            if (args.Length == 0)
            {
                App.Launch();
            }
            else
            {
                Resources.Load<GameObject>("App").GetComponent<App>().testOpenScene = true;
                SceneManager.LoadScene(args[0]);
            }
            Engine.RunCommands(Console.In);
        }
    }
}
