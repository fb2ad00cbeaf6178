using UnityEngine;


using Qualetro.EventBusSystem;

using DG.Tweening;

namespace Qualetro
{
}
