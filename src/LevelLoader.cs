/*
 * The constructor parses the levels text resource in one pass. It first drops blank and "#" lines;
 * then each "abyss" line opens a new abyss, and every level block after it belongs to that abyss
 * until the next abyss line. Each "level" header, with its lines up to the next "kicks" line, is
 * handed to Level, numbered from 1 within its abyss and given its saved points. The colour, count
 * and level getters all read the abyss set by setSelectedContext, which starts as the first abyss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the level data once: the abysses in order with their two colours and their levels, each
/// with its saved score. Holds the abyss that the abyss selection chose.
/// </summary>
public class LevelLoader
{
    private List<string> abysses = new List<string>();
    private Dictionary<string, string[]> abyssColors = new Dictionary<string, string[]>();
    private Dictionary<string, ArrayList> abyssLevels = new Dictionary<string, ArrayList>();
    private string selectedContext;

    public LevelLoader()
    {
        List<string> lines = new List<string>();
        foreach (string line in Resources.Load<TextAsset>("levels").text.Split('\n'))
        {
            string trimmed = line.Trim();
            if (trimmed.Length > 0 && !trimmed.StartsWith("#"))
            {
                lines.Add(trimmed);
            }
        }
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].StartsWith("abyss "))
            {
                string[] fields = lines[i].Split(' ');
                abysses.Add(fields[1]);
                abyssColors[fields[1]] = new[] { fields[2], fields[3] };
                abyssLevels[fields[1]] = new ArrayList();
            }
            else if (lines[i].StartsWith("level "))
            {
                int end = i + 1;
                // Every level block must end with a kicks line; without one, this scan runs past
                // the list and throws.
                while (!lines[end].StartsWith("kicks"))
                {
                    end++;
                }
                // A level line before any abyss line reads index -1 and throws.
                string abyss = abysses[abysses.Count - 1];
                Level level = new Level(lines[i], lines.GetRange(i + 1, end - i - 1).ToArray(), lines[end]);
                // Numbers count from 1 within the abyss, so the third level under an abyss gets 3
                // and reads points saved for level 3.
                level.number = abyssLevels[abyss].Count + 1;
                level.savedScore = DataPersistence.getLevelPoints(abyss, level.number);
                abyssLevels[abyss].Add(level);
                // Skips to the kicks line; the loop's i++ then moves past it.
                i = end;
            }
        }
        // Throws if the file has no abyss line.
        selectedContext = abysses[0];
    }

    public List<string> getAllAbysses()
    {
        return abysses;
    }

    public ArrayList getAbyssLevels(string abyss)
    {
        return abyssLevels[abyss];
    }

    public string getSelectedContext()
    {
        return selectedContext;
    }

    public void setSelectedContext(string abyss)
    {
        selectedContext = abyss;
    }

    public string[] getAbyssColor()
    {
        return abyssColors[selectedContext];
    }

    public int getLevelCount()
    {
        return abyssLevels[selectedContext].Count;
    }

    /// <summary>
    /// A level of the selected abyss by its index from 0.
    /// </summary>
    public Level getLevel(int index)
    {
        // The index counts from 0 while Level.number counts from 1, so level n is getLevel(n - 1).
        return (Level)abyssLevels[selectedContext][index];
    }
}
