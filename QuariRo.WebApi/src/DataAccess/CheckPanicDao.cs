/*
 * Starts a panic check through the ScApiCheckPanicStart stored procedure and reads its progress
 * through ScApiCheckPanicGetResult, turning each procedure's integer return value into a result
 * with a text description. The two private helpers each open a connection, add the parameters and
 * run the procedure, then pass the output parameters to a mapping delegate the caller supplies.
 * CheckPanicStart chains them: once the start call yields an id, it polls the result procedure
 * until the state is no longer in progress, or gives up with a timeout. CheckPanicGetResult reads
 * the state once, without waiting.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using QuariRo.WebApi.Models;
using System.Data.SqlClient;
using QuariRo.WebApi.Exceptions;

namespace QuariRo.WebApi.DataAccess
{
    public class CheckPanicDao : ScApiDaoBase
    {
        public async Task<CheckPanicStartResult> CheckPanicStart(string objectGUID, int? checkInterval,
            bool? stopOnEvent, string userName)
        {
            // The delegate runs after execution, so _checkPanicGUID holds whatever the procedure
            // wrote into the InputOutput id parameter.
            var resultCheckPanic = await ScApiCheckPanicStart(objectGUID, checkInterval, stopOnEvent, userName,
                (_checkPanicGUID, returnValue, errorMessage) =>
                {
                    int result = 0;

                    // A DBNull or non-numeric return value makes Convert throw; the empty catch
                    // leaves result at 0, which falls to the default branch.
                    try
                    {
                        result = Convert.ToInt32(returnValue.Value);
                    }
                    catch { }

                    switch (result)
                    {
                        case 721:
                            return new CheckPanicStartResult
                            {
                                Description = "has alarm"
                            };
                        case 707:
                        case 722: // SIMILAR_REQUEST_EXISTS
                            return new CheckPanicStartResult
                            {
                                Description = "already runnig"
                            };
                        case 723: // REQUEST_QUEUED
                            return new CheckPanicStartResult
                            {
                                Description = "success",
                                CheckPanicId = _checkPanicGUID.Value.ToString()
                            };
                        // Any unlisted code, including the 0 from a failed conversion, goes to
                        // DbHelper.CheckReturnValue with the error message; if that call returns,
                        // the caller gets a plain error result.
                        default:
                            // error         
                            DbHelper.CheckReturnValue(returnValue, errorMessage);
                            return new CheckPanicStartResult
                            {
                                Description = "error"
                            };
                    }
                });

            var checkPanicId = resultCheckPanic?.CheckPanicId;

            // Results without an id (alarm, already running, error) are returned at once without
            // polling.
            if (String.IsNullOrEmpty(checkPanicId))
            {
                return resultCheckPanic;
            }

            // Polls up to 10 times, 500 ms apart; IsReadyCheckPanic returns null only while the
            // procedure reports 703, so any other state ends the loop. Ten null replies take about
            // 5 seconds, since the delay also follows the last attempt, and end in a Timeout
            // exception.
            for (var i = 0; i < 10; i++)
            {
                resultCheckPanic = await IsReadyCheckPanic(checkPanicId, userName);
                if (resultCheckPanic != null)
                {
                    return resultCheckPanic;
                }

                await Task.Delay(500);
            }

            throw new BadRequestException("Timeout");
        }

        /// <summary>
        /// Every handled code only sets the description, so the result carries no id or other data.
        /// </summary>
        public async Task<CheckPanicActionResult> CheckPanicGetResult(string checkPanicGUID, string userName)
        {
            return await ScApiCheckPanicGetResult(checkPanicGUID, userName, (returnValue, errorMessage) =>
            {
                int result = 0;

                try
                {
                    result = Convert.ToInt32(returnValue.Value);
                }
                catch { }

                var checkPanicResult = new CheckPanicActionResult();

                switch (result)
                {
                    case 702: // NOT_FOUND
                        checkPanicResult.Description = "not found";
                        break;
                    // Here 707 counts as in progress, while IsReadyCheckPanic treats 707 as ready.
                    case 703: // IN_PROGRESS
                    case 707: // CHECK_INITIATED
                        checkPanicResult.Description = "in progress";
                        break;
                    case 704: // TIMEOUT
                        checkPanicResult.Description = "time out";
                        break;
                    case 705: // SUCCESS
                        checkPanicResult.Description = "success";
                        break;
                    case 706: // INTERVAL_CONTINUES
                        checkPanicResult.Description = "success, interval continues";
                        break;
                    default: // error                
                        checkPanicResult.Description = "error";
                        DbHelper.CheckReturnValue(returnValue, errorMessage);
                        break;

                }
                return checkPanicResult;
            });
        }

        /// <summary>
        /// Polling step for CheckPanicStart: null means keep waiting (703), 707 gives a success
        /// result carrying the same id, and any other code goes to DbHelper.CheckReturnValue before
        /// an error result is returned.
        /// </summary>
        private async Task<CheckPanicStartResult> IsReadyCheckPanic(string checkPanicGUID, string userName)
        {
            return await ScApiCheckPanicGetResult(checkPanicGUID, userName, (returnValue, errorMessage) =>
            {
                int result = 0;

                try
                {
                    result = Convert.ToInt32(returnValue.Value);
                }
                catch { }

                switch (result)
                {
                    case 703: // IN_PROGRESS
                        return null;
                    case 707: // CHECK_INITIATED
                        return new CheckPanicStartResult
                        {
                            Description = "success",
                            CheckPanicId = checkPanicGUID
                        };
                    default:
                        DbHelper.CheckReturnValue(returnValue, errorMessage);
                        return new CheckPanicStartResult
                        {
                            Description = "error"
                        };
                }
            });
        }

        /// <summary>
        /// Passes the id, return-value and error-message parameters, in that order, to
        /// generateResponse, whose result becomes the task result.
        /// </summary>
        private async Task<T> ScApiCheckPanicStart<T>(
            string objectGUID, int? checkInterval, bool? stopOnEvent, string userName,
            Func<SqlParameter, SqlParameter, SqlParameter, T> generateResponse
        )
        {
            using (var cnn = DbHelper.OpenConnection())
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "ScApiCheckPanicStart";
                cmd.CommandType = CommandType.StoredProcedure;

                DbHelper.AddIdParameterWithValue(cmd, "@ObjectGUID", objectGUID, ParameterDirection.Input);

                DbHelper.AddParameterWithValue(cmd, "@CheckInterval", SqlDbType.Int, checkInterval);
                DbHelper.AddParameterWithValue(cmd, "@StopOnEvent", SqlDbType.Bit, stopOnEvent);

                cmd.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                // Sent as null with InputOutput direction so the procedure can fill in the new
                // check id.
                var checkPanicGUID = DbHelper.AddIdParameterWithValue(cmd, "@CheckPanicGUID", null, ParameterDirection.InputOutput);
                var errorMessage = DbHelper.AddReturnErrMessageParameter(cmd, "@ErrorMessage");
                var returnValue = DbHelper.AddReturnValueParameter(cmd, "@SpReturnValue");

                await cmd.ExecuteNonQueryAsync();

                // Called inside the using blocks, so the delegate reads the output parameters
                // before the command and connection are disposed.
                return generateResponse(checkPanicGUID, returnValue, errorMessage);
            }

        }

        /// <summary>
        /// The delegate receives the return-value parameter first and the error message second, the
        /// reverse of the order in which they are added below.
        /// </summary>
        private async Task<T> ScApiCheckPanicGetResult<T>(string checkPanicGUID, string userName,
            Func<SqlParameter, SqlParameter, T> generateResponse)
        {
            using (var cnn = DbHelper.OpenConnection())
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "ScApiCheckPanicGetResult";
                cmd.CommandType = CommandType.StoredProcedure;

                DbHelper.AddIdParameterWithValue(cmd, "@CheckPanicGUID", checkPanicGUID, ParameterDirection.Input);

                cmd.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                var errorMessagePrm = DbHelper.AddReturnErrMessageParameter(cmd, "@ErrorMessage");
                var returnValuePrm = DbHelper.AddReturnValueParameter(cmd, "@SpReturnValue");

                await cmd.ExecuteNonQueryAsync();

                return generateResponse(returnValuePrm, errorMessagePrm);
            }
        }
    }
}
