/*
 * Declares a state that adds no members to StateBase.
 */
using System;
using System.Linq.Expressions;

using UnityEngine;

using Avatar = SelneRa.SoccerHeroes.Gameplay.Avatar;

using SelneRa;

using Object = UnityEngine.Object;
using BRADADEX.WebService;

public class MatchSelectLogic : StateBase
{
}
