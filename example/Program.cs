// The example: does the engine's part (builds the scene, runs frames) and prints what the game shows.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var scene = SceneBuilder.Build();
        float seconds = 0;
        while (scene.gameView.currentState != GameView.State.Running && seconds < 30)
        {
            EngineLoop.RunFrame(1 / 60f);
            seconds += 1 / 60f;
        }
        Console.WriteLine("state: " + scene.gameView.currentState + " after " + seconds.ToString("0.00") + " s");
        Console.WriteLine(scene.gameView.ToString());
    }
}
