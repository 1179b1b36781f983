/*
 * Event delegate receiving a sender and SetPropertyValueErrorEventArgs.
 */
namespace Torlador.Melbetro.ORM.BizModel;

    public delegate void SetPropertyValueErrorEventHandler(
    object sender, SetPropertyValueErrorEventArgs e);
