/*
 * Marks a class as a task with a name; a class can carry this attribute at most once.
 */
using System;

namespace Torlador.Melbetro.Tasking;

/// <summary>
/// 任务属性标注，标注一个任务类
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class TaskAttribute : Attribute
{

    /// <summary>
    /// 任务名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Name is taken as passed, with no check for null or empty.
    /// </summary>
    public TaskAttribute(string name, TaskAction actions = TaskAction.Create)
    {
        Name = name;
    }
}
