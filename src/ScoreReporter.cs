/*
 * Submits the current PvP win points to the platform leaderboard named in Env.ids, but only when
 * the local user is authenticated.
 */
using UnityEngine;

public static class ScoreReporter {
    public static void ReportScore() {
        if (Social.localUser.authenticated) {
            Social.ReportScore(Env.play.rules.gameState.pvpWinPoints, Env.ids.leaderboardReferenceName, OnScoreReported);
        }
    }

    private static void OnScoreReported(bool success) {
        if (success) {
        }
    }
}
