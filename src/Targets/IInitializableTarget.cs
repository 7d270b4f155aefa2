/*
 * Adds to an AR target one call that begins downloading.
 */
using Targets.Chapters.Data;
using UnityEngine;

namespace Targets
{
	public interface IInitializableTarget : IARTarget
	{
		void BeginDownloading();
	}
}
