using UnityEngine;
using Zenmetor.Actor;

/// <summary>
/// The physics layers of each team: an actor's weapons hit the layers of the opposite team.
/// </summary>
public class TeamManager
{
	private static TeamManager _instance;

	private readonly LayerMask _allyMask;
	private readonly LayerMask _enemyMask;

	public static TeamManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TeamManager();
			}
			return _instance;
		}
	}

	private TeamManager()
	{
		_allyMask = LayerMask.GetMask("Ally");
		_enemyMask = LayerMask.GetMask("Enemy");
	}

	public static Team GetOppositeTeam(Team team)
	{
		return team == Team.Ally ? Team.Enemy : Team.Ally;
	}

	public LayerMask GetTeamMask(Team team)
	{
		return team == Team.Ally ? _allyMask : _enemyMask;
	}
}
