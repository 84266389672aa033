using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// Marks a public instance method that CommandInvoker can call by name.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class GameCommandAttribute : Attribute
{
    public string Name { get; }

    /// <summary>
    /// An empty name means the method's own name is used as the command key.
    /// </summary>
    public GameCommandAttribute(string name = "")
    {
        Name = name;
    }
}

/// <summary>
/// Calls methods on one target object by their command name, found by reflection once when the
/// invoker is built.
/// </summary>
public class CommandInvoker
{
    private readonly object _target;
    private readonly Dictionary<string, MethodInfo> _commands = new();

    public CommandInvoker(object target)
    {
        _target = target;

        // Only public instance methods are found; static and non-public methods are never
        // registered.
        var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
        foreach (var method in methods)
        {
            var attr = method.GetCustomAttribute<GameCommandAttribute>();
            if (attr != null)
            {
                string key = string.IsNullOrEmpty(attr.Name) ? method.Name : attr.Name;
                // If two methods share a key, the one found later replaces the earlier one without
                // any error.
                _commands[key] = method;
            }
        }
    }

    /// <summary>
    /// Trailing parameters that have defaults may be left out; the given arguments must match the
    /// parameters' types, or reflection throws.
    /// </summary>
    public void Invoke(string commandName, params object[] args)
    {
        if (!_commands.TryGetValue(commandName, out var method))
            throw new Exception($"Command '{commandName}' not found.");

        method.Invoke(_target, WithDefaults(method, args));
    }

    public async Task InvokeAsync(string commandName, params object[] args)
    {
        if (!_commands.TryGetValue(commandName, out var method))
            throw new Exception($"Command '{commandName}' not found.");

        // A void or synchronous method yields a result that is not a Task, so the call finishes
        // right away.
        var result = method.Invoke(_target, WithDefaults(method, args));
        if (result is Task task)
            await task;
    }

    /// <summary>
    /// Fills the parameters left out at the end with Type.Missing, which takes a parameter's
    /// default; one without a default still throws.
    /// </summary>
    private static object[] WithDefaults(MethodInfo method, object[] args)
    {
        int count = method.GetParameters().Length;
        if (args.Length >= count)
            return args;
        var all = new object[count];
        Array.Fill(all, Type.Missing);
        args.CopyTo(all, 0);
        return all;
    }
}
