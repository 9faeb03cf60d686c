using System.Collections.Generic;
using UnityEngine;
using SimpleAI.Navigation;
using Xunit;

/// <summary>
/// Walking and reachability on a grid built by PathGridComponent: a 10 x 10 grid of unit cells
/// centred on whole x and z from 0 to 9, obstacles with FootprintComponent, and the path manager
/// the game finds as "PathManager_quick".
/// </summary>
public class NavigationTests : GameTest
{
	public NavigationTests()
	{
		WorldPresetData.Reset();
		PathGridComponent grid = Make<PathGridComponent>("PathGrid");
		grid.transform.position = new Vector3(-0.5f, 0f, -0.5f);
		grid.gameObject.SetActive(true);
		new GameObject("PathManager_quick").AddComponent<PathManagerComponent>();
	}

	public override void Dispose()
	{
		WorldPresetData.Reset();
		base.Dispose();
	}

	// An obstacle over the cells (x0, z0) to (x1, z1), its collider 0.1 short of the cell edges.
	private static GameObject obstacle(int x0, int z0, int x1, int z1)
	{
		GameObject go = new GameObject("Obstacle");
		go.transform.position = new Vector3((x0 + x1) * 0.5f, 0.5f, (z0 + z1) * 0.5f);
		go.AddComponent<BoxCollider>().size = new Vector3(x1 - x0 + 0.9f, 1f, z1 - z0 + 0.9f);
		go.AddComponent<FootprintComponent>();
		return go;
	}

	private static GameObject node(float x, float z)
	{
		GameObject go = new GameObject("Node");
		go.transform.position = new Vector3(x, 0f, z);
		return go;
	}

	[Fact]
	public void PatrolAgentWalksAroundAWallToItsNodeAndArrives()
	{
		obstacle(3, 0, 3, 7);
		GameObject target = node(6f, 1f);
		GameObject agent = new GameObject("Customer");
		agent.transform.position = new Vector3(1f, 0f, 1f);
		agent.AddComponent<NavigationAgentComponent>();
		SimpleWalkAgentComponent walker = agent.AddComponent<SimpleWalkAgentComponent>();
		walker.m_maxSpeed = 4f;
		Interaction_Patrol patrol = agent.AddComponent<Interaction_Patrol>();

		SimpleWalkAgentComponent arrived = null;
		SimpleWalkAgentComponent.SimpleWalkAgentDelegate onArrived = delegate(SimpleWalkAgentComponent swac) { arrived = swac; };
		SimpleWalkAgentComponent.OnNodeArrived += onArrived;
		try
		{
			patrol.setNode(target);
			bool throughWall = false;
			Assert.True(PlayerLoop.RunUntil(delegate
			{
				Vector3 p = agent.transform.position;
				throughWall |= p.x > 2.55f && p.x < 3.45f && p.z < 7.45f;
				return arrived != null;
			}, 1000));
			Assert.Same(walker, arrived);
			Assert.False(throughWall);
			Assert.True(Vector3.Distance(agent.transform.position, target.transform.position) <= walker.m_arrivalDistance);
		}
		finally
		{
			SimpleWalkAgentComponent.OnNodeArrived -= onArrived;
		}
	}

	// Something with entrance points, as a table or counter is.
	private class Facility : MonoBehaviour, Enterable
	{
		public List<EntrancePoint> points = new List<EntrancePoint>();
		public List<EntrancePoint> getEntrancePoints() { return points; }
		public List<EntrancePoint> getAvailableEntrancePoints() { return points; }
	}

	[Fact]
	public void PathCheckerReportsWalledOffAndSolidEntrancesUnreachable()
	{
		// a ring of obstacles round cell (6, 6)
		obstacle(5, 5, 7, 5);
		obstacle(5, 7, 7, 7);
		obstacle(5, 6, 5, 6);
		obstacle(7, 6, 7, 6);
		Facility facility = new GameObject("Facility").AddComponent<Facility>();
		EntrancePoint inside = node(6f, 6f).AddComponent<EntrancePoint>();
		EntrancePoint onWall = node(6f, 5f).AddComponent<EntrancePoint>();
		EntrancePoint free = node(1f, 8f).AddComponent<EntrancePoint>();
		// two more that both round to (3, 0, 8), 0.8 apart
		EntrancePoint left = node(2.6f, 8f).AddComponent<EntrancePoint>();
		EntrancePoint right = node(3.4f, 8f).AddComponent<EntrancePoint>();
		facility.points.AddRange(new[] { inside, onWall, free, left, right });
		PlayerLoop.RunFrame();

		PathChecker checker = new GameObject("PathChecker").AddComponent<PathChecker>();
		checker.transform.position = new Vector3(1f, 0f, 1f);
		checker.p_checkPathHelp = StoreScene.CheckPathHelperPrefab();
		checker.init(9f, 9f);
		bool? checkedAll = null;
		checker.onPathsChecked += delegate(bool anyPathIsChecked) { checkedAll = anyPathIsChecked; };
		checker.checkIsPathClearTo(new List<Enterable> { facility });
		Assert.True(PlayerLoop.RunUntil(delegate { return checkedAll != null; }, 50));

		Assert.True(checkedAll.Value);
		Assert.True(inside.isBlocked);
		Assert.True(onWall.isBlocked);
		Assert.False(free.isBlocked);
		Assert.False(left.isBlocked || right.isBlocked);
		// the helper is gone
		PlayerLoop.RunFrame();
		Assert.Null(Object.FindObjectOfType(typeof(CheckPathHelper)));
	}

	[Fact]
	public void StaffReachesATablesSolidCellOnlyThroughItsForcedOpenNode()
	{
		GameObject table = obstacle(6, 6, 6, 6);
		PlayerLoop.RunFrame();
		PathGridComponent grid = Object.FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
		CheckPathHelper helper = Object.Instantiate(StoreScene.CheckPathHelperPrefab(), Vector3.zero, Quaternion.identity) as CheckPathHelper;
		List<KeyValuePair<Vector3, bool>> results = new List<KeyValuePair<Vector3, bool>>();
		List<Vector3> blocked = new List<Vector3>();
		helper.OnPathRequestComplete += delegate(IPathRequestQuery request, bool succeed) { results.Add(new KeyValuePair<Vector3, bool>(request.GetGoalPos(), succeed)); };
		helper.OnTargetCellBlocked += delegate(Vector3 pos) { blocked.Add(pos); };

		// as StaffPathChecker.runNextPathCheck does for staff "7"
		WorldPresetData.AddForcedOpenNode(new NodePathPair("7", grid.PathGrid.GetPathNodeIndex(table.transform.position)));
		helper.transform.position = new Vector3(1f, 0f, 1f);
		helper.addPathToCheck(table, "7");
		PlayerLoop.RunUntil(delegate { return results.Count == 1; }, 50);
		Assert.Equal(new KeyValuePair<Vector3, bool>(table.transform.position, true), results[0]);
		Assert.Empty(blocked);

		// staff "8" has no forced-open node there
		helper.addPathToCheck(table, "8");
		PlayerLoop.RunUntil(delegate { return results.Count == 2; }, 50);
		Assert.Equal(new[] { table.transform.position }, blocked);
		Assert.NotEqual(table.transform.position, results[1].Key);
	}

	[Fact]
	public void StaffPathCheckerClearsTheCellsOfAFailedCheckAndRunsChecksStartedAsItEnds()
	{
		// table A walled in at (8, 8); table B walled in at (5, 5), the wall's cell (5, 4) being the
		// host table that A's check excludes; table C free at (2, 8)
		obstacle(7, 7, 9, 7);
		obstacle(7, 9, 9, 9);
		obstacle(7, 8, 7, 8);
		obstacle(9, 8, 9, 8);
		GameObject a = obstacle(8, 8, 8, 8);
		obstacle(4, 6, 6, 6);
		obstacle(4, 5, 4, 5);
		obstacle(6, 5, 6, 5);
		obstacle(4, 4, 4, 4);
		obstacle(6, 4, 6, 4);
		GameObject host = obstacle(5, 4, 5, 4);
		GameObject b = obstacle(5, 5, 5, 5);
		GameObject c = obstacle(2, 8, 2, 8);
		Table tableA = a.AddComponent<Table>();
		Table tableB = b.AddComponent<Table>();
		Table tableC = c.AddComponent<Table>();
		tableA.enabled = false;
		tableB.enabled = false;
		tableC.enabled = false;
		GameObject staffGO = new GameObject("Staff");
		staffGO.SetActive(false);
		staffGO.transform.position = new Vector3(1f, 0f, 1f);
		Staff staff = staffGO.AddComponent<Staff>();
		staff.ID = "7";
		PlayerLoop.RunFrame();

		StaffPathChecker spc = new GameObject("StaffPathChecker").AddComponent<StaffPathChecker>();
		spc.terrainComponent = Object.FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
		spc.p_checkPathHelper = StoreScene.CheckPathHelperPrefab();
		PlayerLoop.RunFrame();
		int runsEnded = 0;
		// table C's check is started in the frame the first run ends, as StaffManager.CheckPath
		// does for a staff member put on duty then
		StaffPathChecker.StaffPathCheckerDelegate onDone = delegate(StaffPathChecker checker)
		{
			if (++runsEnded == 1)
			{
				spc.addPathCheck(staff, c);
				spc.initAndRun();
			}
		};
		StaffPathChecker.OnPathsChecked += onDone;
		try
		{
			spc.addPathCheck(staff, a, host);
			spc.addPathCheck(staff, b);
			spc.initAndRun();
			Assert.True(PlayerLoop.RunUntil(delegate { return runsEnded == 2; }, 100));
		}
		finally
		{
			StaffPathChecker.OnPathsChecked -= onDone;
		}

		// neither walled-in table can be reached; table C can (the staff, never initialised, is in
		// no idle state)
		Assert.False(StaffManager.TableReachableIdleStaffs.ContainsKey(tableA) || StaffManager.TableReachableNonIdleStaffs.ContainsKey(tableA));
		Assert.False(StaffManager.TableReachableIdleStaffs.ContainsKey(tableB) || StaffManager.TableReachableNonIdleStaffs.ContainsKey(tableB));
		Assert.Contains(staff, StaffManager.TableReachableNonIdleStaffs[tableC]);
	}
}
