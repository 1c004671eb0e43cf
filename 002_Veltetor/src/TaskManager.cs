/*
 * Declares a disposable task contract and a manager that accepts tasks through AddTask and reports
 * each failed task with its exception.
 */
using System;

namespace Veltetor
{
    public interface ITask : IDisposable
	{
        void Execute();
	}
	
	public delegate void TaskFailCallback<T>(T task, Exception e);

	public interface ITaskManger<T> : IDisposable
	{
		event TaskFailCallback<T> OnTaskFail;
        void AddTask(T task);
	}
}
