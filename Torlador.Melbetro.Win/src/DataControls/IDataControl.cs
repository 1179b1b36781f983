/*
 * Contracts for controls that edit a list of model objects. One uses generic methods for any class
 * and also requires SetText; the other is fixed to a single T.
 */
using System;
using System.Windows.Forms;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Win.DataControls
{
    public interface IDataControl
    {
        Type ObjectType { get; }

        T GetCurrentObject<T>() where T : class;

        T[] GetObjectList<T>() where T : class;

        void WriteValue();

        void ReadValue();

        void SetDataSource<T>(params T[] objList) where T : class;

        void SetText();
    }

    public interface IDataControl<T> where T : class
    {
        Type ObjectType { get; }

        T GetCurrentObject();

        T[] GetObjectList();

        void WriteValue();

        void ReadValue();

        void SetDataSource(params T[] objList);
    }
}
