/*
 * Lists two connection kinds: Connection and ModifyNode.
 */
using UnityEngine;

public enum ConnectionType {
    Connection,
    ModifyNode,
}
