using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Shows queued screens one at a time: the next one opens only after the one it opened before
	/// has closed. Update is called every frame by the owner.
	/// </summary>
	public class UIQueue
	{
		class Entry
		{
			public Func<Canvas> openAction;
			public bool dontCloseAll;
			public bool waitForUIMgr;
		}

		readonly Queue<Entry> queue = new Queue<Entry>();
		Canvas shown;

		/// <summary>
		/// Unless dontCloseAll is set, every open screen is closed before this one opens. With
		/// waitForUIMgr it waits until UIMgr has no screen open at all.
		/// </summary>
		public void EnqueueUI(Func<Canvas> openAction, bool dontCloseAll, bool waitForUIMgr)
		{
			queue.Enqueue(new Entry() { openAction = openAction, dontCloseAll = dontCloseAll, waitForUIMgr = waitForUIMgr });
		}

		public void Update()
		{
			// A closed screen's canvas is destroyed and then compares equal to null.
			if (shown != null)
				return;

			if (queue.Count == 0)
				return;

			Entry next = queue.Peek();
			if (next.waitForUIMgr && UIMgr.GetActiveUICount() > 0)
				return;

			queue.Dequeue();
			if (!next.dontCloseAll)
				UIMgr.CloseAll();

			shown = next.openAction();
		}

		public bool IsEmpty()
		{
			return queue.Count == 0 && shown == null;
		}
	}
}
