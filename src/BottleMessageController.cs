/*
 * Lazily created singleton that reads the bottlemessages text resource into a table of messages
 * keyed by number. Each entry holds an optional crafting-plan id and a text. GetNextMessage picks
 * an uncollected message allowed by the days passed in the game state, and GetMessage and GetPlan
 * read that entry's fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class BottleMessageController
{

    private static BottleMessageController reference;

    private Dictionary<int, Dictionary<string, object>> messages;

    private BottleMessageController()
    {
        this.messages = new Dictionary<int, Dictionary<string, object>>();

        TextAsset txt = (TextAsset)Resources.Load("bottlemessages", typeof(TextAsset));

        StringReader reader = new StringReader(txt.text);

        string line = reader.ReadLine();
        while(line != null)
        {
            // Blank lines and lines starting with # are skipped.
            if (line.Trim().Length == 0 || line.StartsWith("#"))
            {
                line = reader.ReadLine();
                continue;
            }

            // Each line is number;plan;text. An empty plan field is stored as -1, and text after a
            // further semicolon is dropped.
            string[] parts = line.Split(';');

            Dictionary<string, object> msg = new Dictionary<string, object>();

            int num = int.Parse(parts[0]);

            int plan = -1;
            if (parts[1] != string.Empty)
            {
                plan = int.Parse(parts[1]);
            }
            string text = parts[2];

            msg.Add("plan", plan);
            msg.Add("msg", text);

            // A repeated message number makes Dictionary.Add throw.
            this.messages.Add(num, msg);

            line = reader.ReadLine();
        }

        reader.Close();

    }

    public static BottleMessageController GetRef()
    {
        if (reference == null)
        {
            reference = new BottleMessageController();
        }

        return reference;
    }

    public int GetNextMessage()
    {
        List<int> collectedIDs = GameController.GetRef().GetGameState().collectedMsgIDs;
        int day = GameController.GetRef().GetGameState().daysPassed;

        // Each passed day opens another block of 100 ids: day 0 allows ids below 100, and day 2
        // ids below 300.
        int maxId = (day + 1) * 100;

        foreach (int id in this.messages.Keys)
        {
            if (id < maxId && !collectedIDs.Contains(id))
            {
                return id;
            }
        }

        // Returned when no qualifying message is left.
        int endMsg = 9000;

        return endMsg;
    }

    public string GetMessage(int id)
    {
        Dictionary<string, object> msg = this.messages[id];
        return (string)msg["msg"];
    }

    public int GetPlan(int id)
    {
        Dictionary<string, object> msg = this.messages[id];
        return (int)msg["plan"];
    }
}
