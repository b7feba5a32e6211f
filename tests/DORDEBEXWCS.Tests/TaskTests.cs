/*
 * Drives the task flow through the API: receiving tasks, stepping them to the next state, rolling
 * back, raising an exception state and recovering, with the finished task moved to history. The
 * helpers post one task without a token, look up a task by its number, and call an action for a
 * taskNum and return its status.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace DORDEBEXWCS.Tests
{
    public class TaskTests
    {
        private static async Task<JToken> Receive(WcsApp app, int taskNum, int taskType = 200) =>
            await app.Post("api/Task/ReceiveTask", new[] { new { taskNum, taskType, palletCode = "P" + taskNum, sourceAddress = "1001", targetAddress = "2001" } }, "");

        /// <summary>
        /// A task number with no row yields null, because FirstOrDefault runs on an empty rows
        /// array.
        /// </summary>
        private static async Task<JToken> Task(WcsApp app, int taskNum) =>
            (await app.Post("api/Task/GetPageData", new { wheres = new { taskNum } }))["rows"].FirstOrDefault();

        private static async Task<bool> Call(WcsApp app, string action, int taskNum, string query = "") =>
            (bool)(await app.Post($"api/Task/{action}?taskNum={taskNum}{query}"))["status"];

        [Fact]
        public async Task ReceiveTask_SavesFirstStateOfItsFlow_AndRefusesEmptyOrDuplicate()
        {
            using WcsApp app = new WcsApp();
            // Type 200 starts at state 200, with the current address at the source and the next
            // address at the target. Type 100 starts at 100.
            Assert.True((bool)(await Receive(app, 1))["status"]);
            Assert.True((bool)(await Receive(app, 2, 100))["status"]);
            JToken task = await Task(app, 1);
            Assert.Equal(200, (int)task["taskState"]);
            Assert.Equal("1001", (string)task["currentAddress"]);
            Assert.Equal("2001", (string)task["nextAddress"]);
            Assert.Equal(100, (int)(await Task(app, 2))["taskState"]);
            // An empty list and a repeated task number are both refused, which leaves two tasks.
            Assert.False((bool)(await app.Post("api/Task/ReceiveTask", new object[0], ""))["status"]);
            Assert.False((bool)(await Receive(app, 1))["status"]);
            Assert.Equal(2, (int)(await app.Post("api/Task/GetPageData", new { }))["total"]);
        }

        [Fact]
        public async Task StatusToNext_FollowsTheFlow_AndFinishedTaskMovesToHistoryWithItsDetails()
        {
            using WcsApp app = new WcsApp();
            await Receive(app, 7);
            // Type 200 steps through 200, 210, 220 and 290. At 290 the task leaves the Task table
            // for Task_Hty.
            Assert.True(await Call(app, "UpdateTaskStatusToNext", 7));
            Assert.Equal(210, (int)(await Task(app, 7))["taskState"]);
            Assert.True(await Call(app, "UpdateTaskStatusToNext", 7));
            Assert.True(await Call(app, "UpdateTaskStatusToNext", 7));
            Assert.Null(await Task(app, 7));
            JToken history = await app.Post("api/Task_Hty/GetPageData", new { wheres = new { taskNum = 7 } });
            Assert.Equal(290, (int)history["rows"][0]["taskState"]);
            JToken details = (await app.Post("api/TaskExecuteDetail/GetDetailInfo?taskNum=7"))["data"];
            // Each state the task reached is kept as an execute detail, in order.
            Assert.Equal(new[] { 200, 210, 220, 290 }, details.Select(x => (int)x["taskState"]));
            JToken steps = (await app.Post("api/TaskExecuteDetail/GetDetailDatas?taskNum=7"))["data"];
            Assert.Equal(4, steps.Count());
            // The current step is the last one, and its text says the inbound task is complete.
            Assert.Equal("入库任务完成", (string)steps.Single(x => (bool)x["isCurrent"])["description"]);
        }

        [Fact]
        public async Task Rollback_GoesToTheStateBefore_ButNotBeforeTheFirst()
        {
            using WcsApp app = new WcsApp();
            await Receive(app, 3, 100);
            // Rollback from the first state of the flow fails. After one step, rollback returns to
            // 100.
            Assert.False(await Call(app, "RollbackTaskStatusToLast", 3));
            await Call(app, "UpdateTaskStatusToNext", 3);
            Assert.True(await Call(app, "RollbackTaskStatusToLast", 3));
            Assert.Equal(100, (int)(await Task(app, 3))["taskState"]);
        }

        [Fact]
        public async Task Exception_SetsExceptionState_AndRecoveryRestoresTheLastNormalState()
        {
            using WcsApp app = new WcsApp();
            await Receive(app, 4);
            await Call(app, "UpdateTaskStatusToNext", 4);
            // Recovery fails while no exception is set.
            Assert.False(await Call(app, "TaskStatusRecovery", 4));
            // The exception sets state 299 and stores the message. Recovery then restores 210, the
            // state before it, and clears the message.
            Assert.True(await Call(app, "UpdateTaskExceptionMessage", 4, "&message=堵料"));
            JToken task = await Task(app, 4);
            Assert.Equal(299, (int)task["taskState"]);
            Assert.Equal("堵料", (string)task["exceptionMessage"]);
            Assert.True(await Call(app, "TaskStatusRecovery", 4));
            task = await Task(app, 4);
            Assert.Equal(210, (int)task["taskState"]);
            Assert.Null((string)task["exceptionMessage"]);
        }

        [Fact]
        public async Task UnknownTaskNum_GivesErrors()
        {
            using WcsApp app = new WcsApp();
            foreach (string action in new[] { "UpdateTaskStatusToNext", "RollbackTaskStatusToLast", "UpdateTaskExceptionMessage", "TaskStatusRecovery" })
            {
                // Task 99 was never received, so every action and the detail query fail.
                Assert.False(await Call(app, action, 99));
            }
            Assert.False((bool)(await app.Post("api/TaskExecuteDetail/GetDetailDatas?taskNum=99"))["status"]);
        }
    }
}
