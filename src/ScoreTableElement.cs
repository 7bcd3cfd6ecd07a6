/*
 * Fills one leaderboard row with name, rank and score, stripes rows by rank and highlights the
 * local player's row in green.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScoreTableElement : MonoBehaviour
{
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _rank;
    [SerializeField]
    private Text _score;

    [Header("Colors")]
    [SerializeField]
    private Color _greenColor;
    [SerializeField]
    private Color[] _blackColors;

    public void Initialize(int rank, string name, long score, string userID)
    {
        _name.text = name;
        if (GameModeController.Mode == GameMode.LongDrift)
        {
            TimeSpan s = TimeSpan.FromMilliseconds(score);

            // LongDrift scores are milliseconds shown as minutes, seconds and milliseconds, so
            // 83456 becomes 01:23:0456.
            _score.text = string.Format("{0:00}:{1:00}:{2:0000}", s.Minutes, s.Seconds, s.Milliseconds);
        }
        else { _score.text = score.ToString("N0"); }
        _rank.text = rank == 0 ? "X" : rank.ToString();
        // rank & 1 alternates between the first two colors, so rank 3 uses index 1; the array
        // needs at least two entries.
        gameObject.GetComponent<Image>().color = _blackColors[rank & 1];
        if (PlayFabController.PlayFabId == userID) { gameObject.GetComponent<Image>().color = _greenColor; }
    }
}
