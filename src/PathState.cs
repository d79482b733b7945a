/*
 * Path states from Created through queues and processing to Returned.
 */
using UnityEngine;

public enum PathState {
    Created,
    PathQueue,
    Processing,
    ReturnQueue,
    Returned
}
