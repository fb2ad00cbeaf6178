/*
 * Event handler shapes: both take the event as object, and one also takes a payload.
 */
namespace Qualetro.EventBusSystem
{
    public delegate void OnEventWithParamWrapper(object type, object param);
    public delegate void OnEventWrapper(object type);
}
