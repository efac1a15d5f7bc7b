/*
 * Names three client game states: still active, won, or lost.
 */
using UnityEngine;

enum EClientGameState
{
	k_EClientGameActive,
	k_EClientGameWinner,
	k_EClientGameLoser
};
