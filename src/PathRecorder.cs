/*
 * Records a cursor-drawn stroke as spaced waypoint nodes joined by a line renderer, then turns the
 * nodes into commands. Init must run first, since Update does nothing until then; StartRecording
 * resets the path and turns on sampling each frame, and StopRecording ends it and, unless told not
 * to, runs PostProcessPath. That pass gives the first node Pierce and the others Left or Right by
 * turn direction, then smooths isolated changes. Nodes sit under a static Nodes container.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathRecorderData
{
	/// <summary>
	/// Minimum distance between consecutive samples.
	/// </summary>
	public float waypointSpacing;
}

public class PathRecorder : MonoBehaviour
{
	PathRecorderData data;

	bool isRecording = false;

	List<Vector3> rawPositions;
	List<Node> nodes = new List<Node>();

	LineRenderer lineRenderer;

	bool inited = false;

	SwordTrail pathTrail;

	static GameObject nodesContainer;
	
	PlayerCursor playerCursor;

	/// <summary>
	/// Length of the segment accepted this frame, or 0 when none was.
	/// </summary>
	public float LastDrawnDistance { get; protected set; }

	public int numNodes { get { return nodes.Count; } }

	bool testIfDrawingOverEnemies;

	/// <summary>
	/// Counts enemies passed within the alert distance; the same enemy counts again only after a
	/// different one was passed.
	/// </summary>
	public int numDrawOverEnemies {get; private set;}
	Enemy lastDrawOverEnemy;

	public void Init()
	{
		data = ConfigData.Instance.data.pathRecorderData;

		Material lineMaterial = new Material(Shader.Find("Particles/Additive"));

		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = lineMaterial;

		//https://docs.unity3d.com/ScriptReference/Renderer.html
		lineRenderer.SetColors(Color.white, Color.white);
		lineRenderer.SetWidth(0.3f, 0.3f);
		lineRenderer.enabled = false;

		inited = true;
	}

	void Update()
	{
		if (!inited) return;

		if (!isRecording) return;

		// Pausing ends the stroke without turning it into commands; nothing more is recorded this
		// frame.
		if (SingletonBehaviour<Match>.HasInstance && SingletonBehaviour<Match>.Instance.pause)
		{
			StopRecording(false);
			return;
		}

		var cursorPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		cursorPosition.z = 0;

		// Clamps the cursor to the brush limits before it is used.
		cursorPosition = SingletonBehaviour<Match>.Instance.arena.data.pathBrushLimits.KeepWithinLimits(cursorPosition);

		playerCursor.gameObject.transform.position = cursorPosition;

		if (testIfDrawingOverEnemies)
		{
			foreach (Enemy enemy in SingletonBehaviour<Match>.Instance.enemyFactory.elements)
			{
				if (Vector2.Distance(cursorPosition, enemy.transform.position) <= ConfigData.Instance.data.tooCloseAlertEnemyDistance)
				{
					if (enemy != lastDrawOverEnemy)
					{
						lastDrawOverEnemy = enemy;
						numDrawOverEnemies++;
					}
				}
			}
		}

		// Stops adding samples at the maximum attack length; zero means no limit.
		if (rawPositions.Count >= SingletonBehaviour<Match>.Instance.player.data.maxAttackLength &&
			SingletonBehaviour<Match>.Instance.player.data.maxAttackLength != 0)
		{
			LastDrawnDistance = 0;
			return;
		}

		// The first sample is placed at once; later ones only when farther than waypointSpacing
		// from the last, with no points filled in between.
		if (rawPositions.Count == 0)
		{
			rawPositions.Add(cursorPosition);
			PlaceNode(cursorPosition);
		}
		else
		{
			var previousPosition = rawPositions[rawPositions.Count - 1];
            float distCursorToLast = Vector3.Distance(cursorPosition, previousPosition);
            
			if (distCursorToLast > data.waypointSpacing)
			{

				if (rawPositions.Count == 1)
				{
					// The cursor appears once a second point shows the stroke is moving.
					playerCursor.gameObject.SetActive(true);
				}

				rawPositions.Add(cursorPosition);
				PlaceNode(cursorPosition);

				pathTrail.PathTraveled(rawPositions.Count);

				Vector3 direction = cursorPosition - rawPositions[rawPositions.Count - 2];

				// Heading in degrees plus 90; the arms are turned 30 degrees either side of it.
				float desiredAngleLeft = Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg + 90;

				playerCursor.leftArmPivot.transform.rotation = Quaternion.Euler (0, 0, desiredAngleLeft - 30);
				playerCursor.rightArmPivot.transform.rotation = Quaternion.Euler (0, 0, desiredAngleLeft + 30);

                LastDrawnDistance = distCursorToLast;
            }
			else
			{

                LastDrawnDistance = 0;

            }
		}
	}

	public void StartRecording(PlayerCursor playerCursor, bool testIfDrawingOverEnemies)
	{
		numDrawOverEnemies = 0;
		this.testIfDrawingOverEnemies = testIfDrawingOverEnemies;

		ResetPath();

		isRecording = true;

		this.playerCursor = playerCursor;
		this.pathTrail = playerCursor.trail;

		pathTrail.Init(SingletonBehaviour<Match>.Instance.player.data.maxAttackLength);
	}

	/// <summary>
	/// Needs playerCursor and pathTrail from StartRecording.
	/// </summary>
	public void StopRecording(bool processPath = true)
	{
		pathTrail.Finish(0f, 0f, 0.3f);

		isRecording = false;

		playerCursor.gameObject.SetActive(false);

        LastDrawnDistance = 0;

		if (processPath)
		{
			PostProcessPath();
		}
	}

	public void ClearNodes()
	{
		foreach(var node in nodes)
		{
			GameObject.Destroy(node.gameObject);
		}
		
		nodes.Clear();
	}

	public void ResetPath()
	{
		isRecording = false;

		rawPositions = new List<Vector3>();
		
		ClearNodes();
		
		if (lineRenderer != null)
		{
			lineRenderer.SetVertexCount(0);
		}
	}

	/// <summary>
	/// Rebuilds fresh nodes from the raw positions, then assigns commands. A middle node gets Left
	/// when Mathf.DeltaAngle, the signed turn in -180 to 180, is negative and Right otherwise; a
	/// heading of 0 then 90 gives +90 and so Right. The last node copies its neighbour.
	/// </summary>
	public void PostProcessPath()
	{
		List<Vector3> processedPositions = new List<Vector3>();
		foreach(var p in rawPositions)
		{
			processedPositions.Add(p);
		}

		ClearNodes();
		lineRenderer.SetVertexCount(0);

		for (int i = 0; i < processedPositions.Count; i++)
		{
			PlaceNode(processedPositions[i]);
		}

		var currentCommand = Node.Command.Dash;

		for(int i = 0; i < nodes.Count; i++)
		{
			if(i == 0)
			{
				nodes[i].command = Node.Command.Pierce;
			}
			else if (i == nodes.Count - 1)
			{
				nodes[i].command = nodes[i - 1].command;
			}
			else
			{
				//normal path node, alternate man

				var currentNode = nodes[i];
				var lastNode = nodes[i - 1];
				var nextNode = nodes[i + 1];
				
				var vectorLeft = currentNode.pos - lastNode.pos;
				var angleLeft = Mathf.Atan2(vectorLeft.y, vectorLeft.x) * Mathf.Rad2Deg; 

				var vectorRight = nextNode.pos - currentNode.pos;
				var angleRight = Mathf.Atan2(vectorRight.y, vectorRight.x) * Mathf.Rad2Deg;

				var deltaAngle = Mathf.DeltaAngle(angleLeft, angleRight);

				if(currentCommand == Node.Command.Dash)
				{
					if(deltaAngle < 0)
					{
						nodes[i].command = Node.Command.Left;
					}
					else
					{
						nodes[i].command = Node.Command.Right;
					}
					currentCommand = nodes[i].command;
				}
				else if (currentCommand == Node.Command.Pierce)
				{
					nodes[i].command = currentCommand;
				}
				else
				{
					if(deltaAngle < 0)
					{
						nodes[i].command = Node.Command.Left;
					}
					else
					{
						nodes[i].command = Node.Command.Right;
					}
				}
				
			}
		}

		// Smooths in place from left to right, so earlier changes feed later checks: a node
		// between two equal neighbours takes theirs, and one that differs from both takes the next
		// one's, so Left, Right, Left becomes three Lefts. End nodes keep their commands.
		for(int i = 1; i < nodes.Count - 1;i++)
		{

			var currentNode = nodes[i];
			var lastNode = nodes[i - 1];
			var nextNode = nodes[i + 1];

			if(lastNode.command == nextNode.command && currentNode.command != lastNode.command)
			{
				currentNode.command = lastNode.command;
			}
			else if (currentNode.command != lastNode.command && currentNode.command != nextNode.command)
			{
				currentNode.command = nextNode.command;
			}
		}
	}
	
	/// <summary>
	/// Null until the first reset; otherwise it returns the live list, not a copy.
	/// </summary>
	public List<Node> GetPath()
	{
		if(rawPositions == null) return null;

		return nodes;
	}

	public bool IsRecording()
	{
		return isRecording;
	}

	/// <summary>
	/// Every vertex of the line is rewritten on each call.
	/// </summary>
	void PlaceNode(Vector3 nodePosition)
	{
		if (nodesContainer == null)
		{
			nodesContainer = new GameObject("Nodes");
		}

		GameObject node = SingletonBehaviour<GameResources>.Instance.CreateInstance(GameResourceName.node, nodePosition);
		node.transform.parent = nodesContainer.transform;

		Node nd = node.GetComponent<Node>();
		nodes.Add(nd);

		lineRenderer.SetVertexCount(nodes.Count);
		for (int i = 0; i < nodes.Count; i++)
		{
			lineRenderer.SetPosition(i, nodes[i].transform.position);
		}
	}

	/// <summary>
	/// Out-of-range indices are ignored; setting command later overwrites this colour.
	/// </summary>
	public void ColorPoint(int index, Color color)
	{
		if (index >= 0 && index < nodes.Count)
		{
			nodes[index].GetComponent<SpriteRenderer>().color = color;
		}
	}
}
