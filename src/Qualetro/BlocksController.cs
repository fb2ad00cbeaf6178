using UnityEngine;


using Qualetro.EventBusSystem;


namespace Qualetro
{
}
