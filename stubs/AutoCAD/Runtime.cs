// Stand-in for AutoCAD's runtime (Autodesk.AutoCAD.Runtime): plug-in loading and commands.
// CommandHost is what AutoCAD does with a loaded assembly: it creates its
// IExtensionApplication class and calls Initialize, finds its commands by their CommandMethod
// attribute, and runs a command by creating the command's class once and calling the method,
// with the active document locked unless the command is registered with CommandFlags.Session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Session = 0x200000
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
            : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }

        public CommandFlags Flags { get; }
    }

    public static class CommandHost
    {
        private static readonly Dictionary<string, (MethodInfo Method, CommandFlags Flags)> commands = new Dictionary<string, (MethodInfo, CommandFlags)>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the assembly's commands, then creates and initializes its extension
        /// application; an exception from Initialize reaches the caller.
        /// </summary>
        public static void Load(Assembly assembly)
        {
            Type[] types = assembly.GetTypes();
            foreach (MethodInfo method in types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)))
            {
                foreach (CommandMethodAttribute attribute in method.GetCustomAttributes<CommandMethodAttribute>())
                {
                    commands[attribute.GlobalName] = (method, attribute.Flags);
                }
            }
            foreach (Type type in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
            {
                ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
            }
        }

        /// <summary>
        /// Runs the command named first on the line; false for an unknown command.
        /// </summary>
        public static bool Run(string commandLine)
        {
            string name = commandLine.Split(' ')[0];
            if (!commands.TryGetValue(name, out (MethodInfo Method, CommandFlags Flags) command))
            {
                Console.WriteLine("Unknown command \"" + name + "\".");
                return false;
            }
            MethodInfo method = command.Method;
            object target = null;
            if (!method.IsStatic && !commandObjects.TryGetValue(method.DeclaringType, out target))
            {
                target = Activator.CreateInstance(method.DeclaringType);
                commandObjects.Add(method.DeclaringType, target);
            }
            try
            {
                using ((command.Flags & CommandFlags.Session) != 0 ? null : ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    method.Invoke(target, null);
                }
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return true;
        }
    }
}
