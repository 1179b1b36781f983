/*
 * Repeatable class attribute that pairs a model with a page. Each instance records a page name, a
 * base class name as text and a controller type, and the controller type is fixed at construction.
 */
using Torlador.Melbetro.Helpers;
using System;
using System.Text.Json;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModelPageAttribute : Attribute
    {

        public string Name { get; set; }
        public string BaseClass { get; set; }
        public Type ControllerType { get; private set; }
        public ModelPageAttribute(string name, string bassClass, Type controller)
        {
            Name = name;
            BaseClass = bassClass;
            ControllerType = controller;
        }
    }
}
