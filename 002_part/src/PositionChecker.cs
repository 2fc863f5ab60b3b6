using UnityEngine;

public static class PositionChecker
{
    /// <summary>
    /// A point is inside a team's base at or behind the x its spawner's shooter covers: higher x for
    /// the right team, lower x for the left.
    /// </summary>
    public static bool IsPointInsideBase(UnitTeam team, Vector3 point)
    {
        float baseX = GameController.Instance.GetTeam(team).Spawner.XPosUnderShooterFire;
        return team == UnitTeam.Right ? point.x >= baseX : point.x <= baseX;
    }
}
