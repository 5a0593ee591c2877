namespace Host
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Does Civil 3D's part: loads Subassembly.dll, creates the subassembly and calls its methods by name.
    /// </summary>
    internal static class Program
    {
        static void Main(string[] args)
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Passing true makes a missing type throw here rather than return null.
            Type type = Assembly.LoadFrom(Path.Combine(folder, "Subassembly.dll")).GetType("Subassembly.IND_Cut_Fill_ForRailEmabnkment", true);
            object subassembly = Activator.CreateInstance(type);
            // With no arguments, all four calls run in this order.
            if (args.Length == 0)
                args = new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" };
            // Each name must be a public method taking no parameters.
            foreach (string method in args)
                type.GetMethod(method).Invoke(subassembly, null);
        }
    }
}
