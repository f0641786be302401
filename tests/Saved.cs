using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes a saved game into PlayerPrefs, for the next Game to resume.
/// </summary>
static class Saved
{
    /// <param name="balls">"cell:colour" pairs, such as "0:2 13:8"</param>
    /// <param name="next">the next balls, four digits, 0 for none</param>
    public static void Board(string balls, string next = "0000")
    {
        // There are 81 cells, row by row (cell 40 is row 4, column 4), and '0' marks an empty
        // cell.
        char[] board = new string('0', 81).ToCharArray();
        foreach (string ball in balls.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            board[int.Parse(ball.Split(':')[0])] = ball.Split(':')[1][0];
        PlayerPrefs.SetString("BallsPos", new string(board));
        PlayerPrefs.SetString("NextBalls", next);
    }
}
