/*
 * Event delegate receiving a sender and AfterPropertyValueChangedEventArgs.
 */
namespace Torlador.Melbetro.ORM.BizModel;

public delegate void AfterPropertyValueChangedEventHandler(
    object sender, AfterPropertyValueChangedEventArgs e);
