/*
 * Exposes three string identifiers: one for the target, one for the project and one for the
 * content.
 */
using UnityEngine;

namespace Targets
{
    public interface IAnalyticsDataTarget
    {
        string TargetID { get; }
        string ProjectID { get; }
        string ContentID { get; }
    }
}
