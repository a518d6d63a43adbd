using System.Threading.Tasks;

namespace Thorlabs.SharedUtils.RunTask
{
    /// <summary>
    /// Task Item for Cyclic Start
    /// </summary>
    public class TaskCycle
    {
        /// <summary>
        /// Only stored here; both run methods call the delegate the same way regardless of this
        /// flag.
        /// </summary>
        public bool IsAsync { get; private set; }
        public System.Func<Task> ItemTask { get; private set; }
        public string ItemName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Constructor for Item of Task
        /// </summary>
        /// <param name="isAsync">Is Task Async</param>
        /// <param name="task">Expression for Task</param>
        /// <param name="name">Name of the Task</param>
        public TaskCycle(bool isAsync, System.Func<Task> task, string name) : this(isAsync, task, name, string.Empty) { }

        /// <summary>
        /// Constructor for Item of Task
        /// </summary>
        /// <param name="isAsync">Is Task Async</param>
        /// <param name="task">Expression for Task</param>
        /// <param name="name">Name of the Task</param>
        /// <param name="description">Description of the Task</param>
        public TaskCycle(bool isAsync, System.Func<Task> task, string name, string description)
        {
            IsAsync = isAsync;
            ItemTask = task;
            ItemName = name;
            Description = description;
        }

        public override string ToString()
        {
            string text = "Not Defined";
            if (!string.IsNullOrEmpty(ItemName)) { text = ItemName; }
            // With no name the text is "Not Defined, <description>".
            if (!string.IsNullOrEmpty(Description)) { text += ", " + Description; }
            return text;
        }

        /// <summary>
        /// RUn Task in Async Mode
        /// </summary>
        public async Task RunAsync()
        {
            // A null delegate, or one that returns null, throws here when awaited.
            await ItemTask();
        }

        /// <summary>
        /// RUn Task in Sync Mode
        /// </summary>
        public Task RunSync()
        {
            // Returns the delegate's task without waiting; errors show up only when the caller
            // awaits it.
            return ItemTask();
        }
    }
}
