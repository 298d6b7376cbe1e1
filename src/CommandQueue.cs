/*
 * A first-in, first-out holder of request payloads. AddCommand appends at the end, while
 * GetCommand, GetCommandType and Delete all work on index 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandQueue
{
	protected List<JsonStructList.PostDataJSON> queue;

	public CommandQueue()
	{
		this.queue = new List<JsonStructList.PostDataJSON>();
	}

	public void AddCommand(JsonStructList.PostDataJSON command)
	{
		this.queue.Add(command);
	}

	public JsonStructList.PostDataJSON GetCommand()
	{
		// Callers must check IsEmpty first, because on an empty list this indexer throws; the type
		// peeks return null instead.
		return this.queue[0];
	}

	public void Delete()
	{
		if (!this.IsEmpty())
		{
			queue.RemoveAt(0);
		}
	}

	public void Clear()
	{
		queue.Clear();
	}

	public string GetCommandType()
	{
		if (!IsEmpty())
		{
			return queue[0].type;
		}
		return null;
	}

	public string GetLastType()
	{
		if (!IsEmpty())
		{
			return queue[queue.Count - 1].type;
		}
		return null;
	}

	public int Count()
	{
		return queue.Count;
	}

	public bool IsEmpty()
	{
		if (queue.Count == 0)
		{
			return true;
		}

		return false;
	}
}
