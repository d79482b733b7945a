/*
 * Heuristic optimization modes: none, random, random spread out, custom.
 */
using System;
using UnityEngine;

namespace Pathfinding {
    public	enum HeuristicOptimizationMode {
			None,
			Random,
			RandomSpreadOut,
			Custom
		}
}
