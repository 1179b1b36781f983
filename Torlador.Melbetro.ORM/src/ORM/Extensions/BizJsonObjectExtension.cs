/*
 * Builds an IOperation instance from a BizJsonObject, gives it the chosen state and keeps the JSON
 * as its stub. The generic method only forwards typeof(T) to the non-generic one.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ORM.Extensions
{
    public static class BizJsonObjectExtension
    {
        /// <summary>
        /// 将业务操作对象转换为数据行
        /// </summary>
        /// <param name="json">业务操作对象</param>
        /// <param name="objectState">目标操作类型</param>
        /// <typeparam name="T">业务操作类型</typeparam>
        /// <returns></returns>
        public static T ConvertToObject<T>(this BizJsonObject json, ObjectStateType objectState = ObjectStateType.Normal) where T : IOperation
        {
            return (T)ConvertToObject(json, typeof(T), objectState);
        }

        /// <summary>
        /// 将业务操作对象转换为数据行
        /// </summary>
        /// <param name="json">业务操作对象</param>
        /// <param name="type">数据操作类型</param>
        /// <param name="objectState">目标操作类型</param>
        /// <returns></returns>
        public static IOperation ConvertToObject(this BizJsonObject json, System.Type type, ObjectStateType objectState = ObjectStateType.Normal)
        {
            // Only a type with a parameterless constructor is accepted. Any other type causes an
            // exception before the JSON is touched.
            var operationType = MyType.GetType(type, false);
            if (!operationType.HasNoParametersConstructor())
            {
                throw new System.Exception(string.Format("Class {0} is abstract type od has no constructors without any prameters.", type.FullName));
            }
            // System fields are removed from the caller's json object itself, so they are missing
            // from both the built object and the stored stub.
            json.RemoveSysFields();
            var operation = (IOperation)ObjectBuilder.CreateObject(type, json);
            operation.SetState(objectState);
            operation.SetStub(json);
            return operation;
        }
    }
}
