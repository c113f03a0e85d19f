using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.Commands.Sources;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data.Commands.Sources
{
    /// <summary>
    /// Base of the source commands: created by <see cref="CommandCreators.SourceCommandCreator"/> on the current tree;
    /// disposing the outermost open command saves the tree file (a read-only tree is never saved).
    /// </summary>
    public abstract class SourceCommand : ISourceCommandPostUpdate
    {
        private readonly Type[] _argumentTypes;
        private FtmDatabase _db;
        private bool _disposed;
        /// <summary>Declares the types of the arguments the command is created with.</summary>
        protected SourceCommand(params Type[] argumentTypes) { _argumentTypes = argumentTypes; }
        /// <summary>The arguments the command was created with.</summary>
        public IList<object> Arguments { get; private set; } = new object[0];
        /// <summary>Id of the changed item (from the arguments or <see cref="UpdateCommand"/>).</summary>
        public int ItemId { get; private set; }
        /// <summary>Text of the changed item (from the arguments or <see cref="UpdateCommand"/>).</summary>
        public string ItemText { get; private set; }
        /// <summary>Starts the command on a tree.</summary>
        internal void Begin(FtmDatabase db, object[] args)
        {
            args = args ?? new object[0];
            if (args.Length != _argumentTypes.Length
                || args.Where((a, i) => a == null ? _argumentTypes[i].IsValueType : !_argumentTypes[i].IsInstanceOfType(a)).Any())
            {
                throw new ArgumentException($"{GetType().Name} takes ({string.Join(", ", _argumentTypes.Select(t => t.Name))}).");
            }
            Arguments = args;
            if (args.Length == 2 && args[0] is int id && (args[1] == null || args[1] is string))
            {
                UpdateCommand(id, (string)args[1]);
            }
            _db = db;
            db.BeginCommand();
        }

        /// <inheritdoc/>
        public void UpdateCommand(int id, string text)
        {
            ItemId = id;
            ItemText = text;
        }

        /// <summary>Ends the command; the outermost one saves the tree.</summary>
        public void Dispose()
        {
            if (_disposed || _db == null) return;
            _disposed = true;
            _db.EndCommand();
        }
    }

    /// <summary>Edit a citation's fields: ().</summary>
    public sealed class CommandEditCitation : SourceCommand { }
    /// <summary>Edit a citation's stored reference note: ().</summary>
    public sealed class CommandEditCitationReferenceNote : SourceCommand { }
    /// <summary>Delete a citation: (int citationId, string text).</summary>
    public sealed class CommandDeleteCitation : SourceCommand { public CommandDeleteCitation() : base(typeof(int), typeof(string)) { } }
    /// <summary>Delete several citations: (int count).</summary>
    public sealed class CommandDeleteMultipleCitation : SourceCommand { public CommandDeleteMultipleCitation() : base(typeof(int)) { } }
    /// <summary>Unlink a citation from a fact: (IFactContainer holder, IFact fact).</summary>
    public sealed class CommandDetachCitation : SourceCommand { public CommandDetachCitation() : base(typeof(IFactContainer), typeof(IFact)) { } }
    /// <summary>Link a citation to a fact: (IPerson person, IFact fact).</summary>
    public sealed class CommandAttachCitation : SourceCommand { public CommandAttachCitation() : base(typeof(IPerson), typeof(IFact)) { } }
    /// <summary>Link several citations: (int count).</summary>
    public sealed class CommandLinkMultipleCitations : SourceCommand { public CommandLinkMultipleCitations() : base(typeof(int)) { } }
    /// <summary>Rate a citation link: (int citationId, string text).</summary>
    public sealed class CommandRateSource : SourceCommand { public CommandRateSource() : base(typeof(int), typeof(string)) { } }
    /// <summary>Add a citation: ().</summary>
    public sealed class CommandAddCitation : SourceCommand { }
    /// <summary>Add a master source: ().</summary>
    public sealed class CommandAddMasterSource : SourceCommand { }
    /// <summary>Edit a master source: ().</summary>
    public sealed class CommandEditMasterSource : SourceCommand { }
    /// <summary>Delete a master source: (int masterSourceId, string title).</summary>
    public sealed class CommandDeleteMasterSource : SourceCommand { public CommandDeleteMasterSource() : base(typeof(int), typeof(string)) { } }
    /// <summary>Add a repository: ().</summary>
    public sealed class CommandAddRepository : SourceCommand { }
    /// <summary>Edit a repository: ().</summary>
    public sealed class CommandEditRepository : SourceCommand { }
    /// <summary>Delete a repository: (int repositoryId, string name).</summary>
    public sealed class CommandDeleteRepository : SourceCommand { public CommandDeleteRepository() : base(typeof(int), typeof(string)) { } }
}

namespace FTM.Data.Commands.CommandCreators
{
    /// <summary>Creates source commands on the current tree (<see cref="FtmDatabase.Current"/>).</summary>
    public static class SourceCommandCreator
    {
        /// <summary>Creates and starts a command; dispose it (with <c>using</c>) when the change is done.</summary>
        public static T Create<T>(params object[] args) where T : SourceCommand, new()
        {
            var db = FtmDatabase.Current ?? throw new InvalidOperationException("No tree is open.");
            var command = new T();
            command.Begin(db, args);
            return command;
        }
    }
}
