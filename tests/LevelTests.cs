/*
 * Plays the whole game through a Session to check that every level of the three abysses is won
 * with three stars by replaying its stored minimal solution, and that the stored points and the
 * abyss totals follow. A second test checks by reflection that each text key in Constants has a
 * non-empty translation in both languages.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void EveryLevelIsWonByItsStoredSolutionWithThreeStars()
    {
        var session = new Session();
        session.Do("click StartGameButton", "click OKButton");
        foreach (var abyss in new[] { "TRUDY", "MIEP", "ADROS" })
        {
            session.Do("click " + abyss, "click LevelSelectButton 01", "click ControlsPanel");
            for (int number = 1; number <= 5; number++)
            {
                Assert.Contains("TextDepth: " + abyss + " - depth " + number, session.screen);
                var level = Session.Current(number);
                // Each stored kick is replayed in order, from index 0 to minSolution - 1, as a tap
                // on its cell and then a swipe toward the block.
                for (int kick = 0; kick < level.minSolution; kick++) session.Kick(level, kick);
                Assert.Contains("PauseMenuTitle: Depth complete!", session.Do("wait 2"));
                Assert.Equal(3, level.getStars());
                // The points saved for the level must equal the level's own savedScore, so
                // persistence and the in-memory score agree.
                Assert.Equal(level.savedScore, DataPersistence.getLevelPoints(abyss, number));
                session.Do("click NextButton", "wait 2");
            }
            // With three stars on each of the five levels, the total is 5 × 3 = 15 and every level
            // counts as complete.
            Assert.Contains("AbyssCompletion: 100% complete", session.screen);
            Assert.Contains("StarNumber: 15/15", session.screen);
            session.Do("click ButtonBack");
        }
    }

    [Fact]
    public void EveryTextKeyHasEnglishAndPortuguese()
    {
        // Only fields whose names contain no upper-case letter count as text keys, so constants
        // such as EN_LANGUAGE are skipped; the value of each key field is cast to string.
        var keys = typeof(Constants).GetFields().Where(f => f.Name.ToLower() == f.Name).Select(f => (string)f.GetValue(null)).ToList();
        foreach (var language in new[] { Constants.EN_LANGUAGE, Constants.PT_LANGUAGE })
        {
            I18n.SetLanguage(language);
            // The trim makes a whitespace-only translation count as empty; the message names the
            // language and key that failed.
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(I18n.Fields[key].Trim()), language + " " + key));
        }
    }
}
