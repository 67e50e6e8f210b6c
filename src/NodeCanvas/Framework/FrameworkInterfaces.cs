/*
 * Declares small capability interfaces for holding a nested graph and its instances, exposing
 * sub-parameters or sub-tasks, holding an assignable task, and receiving Update calls.
 */
namespace NodeCanvas.Framework
{
    public interface IGraphAssignable
    {
        Graph nestedGraph { get; set; }
        Graph[] GetInstances();
    }

    public interface ISubParametersContainer
    {
        BBParameter[] GetIncludeParseParameters();
    }

    public interface ISubTasksContainer
    {
        Task[] GetTasks();
    }

    public interface ITaskAssignable
    {
        Task task { get; set; }
    }

    public interface IUpdatable
    {
        void Update();
    }
}
