/*
 * Starts a waiting workflow and takes its stored activity. The test checks that a stored object
 * can't be changed outside a transaction, can't change its key, and can't join a second
 * transaction. A change committed in its own transaction must then be read back from the store.
 */
using System;
using Nolics.ORMapper.Base;
using Xunit;

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// The rules of the mapper replacement that the workflows rest on.
    /// </summary>
    [Collection("Workflow")]
    public class MapperTests
    {
        private readonly WorkflowFixture fixture;

        public MapperTests(WorkflowFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StoredObjectsChangeOnlyInATransactionAndKeepTheirKey()
        {
            fixture.Runtime.CreateWorkflow(typeof(WaitingWorkflow)).Start();
            PersistedActivity stored = fixture.StoredActivities(typeof(WaitingWorkflow), ActivityExecutionStatus.Executing)[0];

            // The activity is stored and in no transaction, so the assignment is refused.
            Assert.Throws<NObjectException>(() => stored.Name = "renamed");
            Transaction tran = new Transaction();
            tran.Join(stored);
            Assert.Throws<NObjectException>(() => stored.ID = Guid.NewGuid());
            // The activity already belongs to tran, so another transaction can't take it.
            Assert.Throws<NObjectException>(() => new Transaction().Join(stored));
            stored.Name = "renamed";
            tran.Commit();

            // The load returns a new object, so "renamed" was read from the store, not from the
            // object in memory.
            PersistedActivity read = (PersistedActivity)OdbClass.LoadByPrimaryKey(stored, fixture.Store, ObDataCache.Current);
            Assert.Equal("renamed", read.Name);
            Assert.NotSame(stored, read);
        }
    }
}
