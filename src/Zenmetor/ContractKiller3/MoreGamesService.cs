/*
 * Names the two more-games services: AdColony and PlayHaven.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3{
    public enum MoreGamesService{
        AdColony,
        PlayHaven
    }

}
