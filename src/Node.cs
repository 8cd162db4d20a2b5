/*
 * Path node whose command is shown by its sprite colour; setting command recolours it, and pos
 * wraps the transform position.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
	/// <summary>
	/// The setter uses the SpriteRenderer fetched in OnEnable, so set command only after the node
	/// has been enabled.
	/// </summary>
	public Command command
	{
		get { return _command; }
		set
		{
			_command = value;
			switch(_command)
			{
				case Command.Idle:
					spriteRenderer.color = Color.white;
					break;

				case Command.Dash:
					spriteRenderer.color = Color.yellow;
					break;

				case Command.Pierce:
					spriteRenderer.color = Color.blue;
					break;

				case Command.Left:
					spriteRenderer.color = Color.green;
					break;

				case Command.Right:
					spriteRenderer.color = Color.red;
					break;

				case Command.Block:
					spriteRenderer.color = Color.magenta;
					break;
			}
		}
	}
	
	[HideInInspector]
	Command _command;

	SpriteRenderer spriteRenderer;


	void OnEnable()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public Vector3 pos
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	/// <summary>
	/// Idle is 0, so it is the default value of _command.
	/// </summary>
	public enum Command
	{
		Idle = 0,
		Dash,
		Pierce,
		Left,
		Right,
		Block,
	}
}
