/*
 * Holds one inspector flag, disableInTournament, and no behaviour.
 */
using UnityEngine;

public class DisableInTournamentMode : MonoBehaviour
{
    public bool disableInTournament;
}
