// Does the engine's part of a run: the first scene, the Graph API stand-in with a player, then
// the results scene of a finished session and a click on each button named, frames after each.
//   dotnet run --project example -- --turns 37 --money 120 --marks Remark.Army,Remark.Plot
//       --clicks MenuButton,LaterButton,CloseButton
using System;
using System.Collections.Generic;
using System.IO;
using Alpha;
using FacebookGraph;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        options["turns"] = "37";
        options["money"] = "120";
        options["marks"] = "Remark.Army,Remark.Plot";
        options["clicks"] = string.Empty;
        for (int i = 0; i + 1 < args.Length; i += 2)
            options[args[i].TrimStart('-')] = args[i + 1];
        int turns = int.Parse(options["turns"]);
        int money = int.Parse(options["money"]);

        // Each run is a first launch, with a data folder of its own
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), string.Format("example-{0}", Guid.NewGuid().ToString("N"))));
        using (GraphServer graph = new GraphServer(AssemblySettings.Instance.Facebook_AppID, "1"))
        {
            graph.AddUser("1", "Player", new Texture2D(75, 75).EncodeToPNG());
            UnityFacebook.GraphApiUrl = graph.Url;

            new GameObject("AppDelegate").AddComponent<AppDelegate>();
            Host.Step(1);

            // The session that has just ended
            Player player = Player.RealPlayer;
            GameSession.Current.Turns = turns;
            GameSession.Current.Marks.AddRange(options["marks"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            player.TotalTurns += turns;
            player.MoneySpend = money;
            player.TotalMoneySpend += money;

            Application.LoadLevel("Result");
            Host.Step(1);
            new GameObject("Result").AddComponent<ResultControl>().Load(-1);
            Host.Run(3);

            foreach (string name in options["clicks"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Console.WriteLine(string.Format("> click {0}", name));
                KButton button = FindButton(name);
                if (button == null)
                {
                    Console.WriteLine(string.Format("No {0} on screen", name));
                    return 1;
                }
                Host.Click(button.gameObject);
                Host.Run(3);
            }
            Host.Quit();

            Console.WriteLine("Texts on screen:");
            foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
            {
                if (text.gameObject.activeInHierarchy)
                    Console.WriteLine(string.Format("  {0}", text.text.Replace("\n", " ")));
            }
            Console.WriteLine(string.Format("Level: {0}", Application.loadedLevelName));
        }
        return 0;
    }

    private static KButton FindButton(string name)
    {
        foreach (KButton button in UnityEngine.Object.FindObjectsOfType<KButton>())
        {
            if (button.name == name && button.gameObject.activeInHierarchy)
                return button;
        }
        return null;
    }
}
