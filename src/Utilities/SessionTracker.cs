/*
 * A PlayerPrefCounter that gets a fresh session GUID when it is created and on each
 * IncrementCount.
 */
using UnityEngine;
using System;

namespace Utilities
{
	public class SessionTracker : PlayerPrefCounter
	{
		public SessionTracker(String prefKey): base(prefKey)
		{
			this.SessionId = Guid.NewGuid();
		}

		public Guid SessionId { get; private set; }

		public override int IncrementCount()
		{
			this.SessionId = Guid.NewGuid();

			return base.IncrementCount();
		}
	}
}
