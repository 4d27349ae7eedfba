/*
 * Reads and writes the SMS tables through SQL text built with string.Format, doubling single
 * quotes in text values. SaveReadSMS turns messages read from a modem into inserts into
 * SMSRecieved and reassembles multipart messages. Each part is stored with PartMessage status
 * until the last part arrives. The earlier parts are then joined, saved as one Unprocessed row and
 * deleted, all in one batch run at the end. GetUnsentSms fetches a chunk of pending SMSSent rows
 * for one SIM, and UpdateSentTable records the result of a send attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenvonex.Utility;
using Zenvonex.Utility.Model;
using Zenvonex.COMM;

using System.Configuration;

namespace Zenvonex.SMS.Server.Service
{
    /// <summary>
    /// Values written to SMSRecieved.Status: complete messages are saved as Unprocessed, and parts
    /// that are not the last are saved as PartMessage.
    /// </summary>
    public enum ReadStatus
    {
        Unprocessed = 0,
        Processed = 1,
        PartMessage =3
    }

    /// <summary>
    /// Matches the numbers stored in SMSSent.Status; GetUnsentSms fetches only rows with 0, Unsent.
    /// </summary>
    public enum SentStatus
    {
        Unsent =0,
        Success =1,
        Sending =2,
        Failed =3
   }

    public class DataService
    {
        /// <summary>
        /// Returns one ReturnValue for each input message, in input order. Every statement is
        /// queued in one builder and run as a single Begin...End batch, so nothing is written until
        /// the loop ends.
        /// </summary>
        internal List<ReturnValue> SaveReadSMS(List<SingleMessage> objShortMessageCollection, string simNo)
        {
            CommonConnection conn = new CommonConnection();
            
            List<ReturnValue> returnValues = new List<ReturnValue>();
            
            
          try
          {
            StringBuilder sqlToExecute = new StringBuilder();

            foreach (SingleMessage objSMSMessage in objShortMessageCollection)
            {
                ReturnValue rValue = new ReturnValue();               

                try
                {
                    string sql = "";
                    // If the modem's date string fails to parse, the catch below marks only this
                    // message as failed.
                    DateTime time = DateTime.Parse(objSMSMessage.Date);

                    string dbTime = DateFormater.DateTimeForQuery(time, conn.DatabaseType);
                    //insert data into the SMSRecieved table
                    
                    if (!objSMSMessage.IsPartMessage)
                    {
                        sql = string.Format(@"INSERT INTO [SMSRecieved]([SMSIndex],[RecievedDate],[SMSText],[FromMobileNumber],[Status],SimNumber)
                                                        VALUES({0},{1},N'{2}','{3}',{4},'{5}');"
                            , objSMSMessage.Index, dbTime,
                            objSMSMessage.Message.Replace("'", "''"), SqlText(objSMSMessage.Sender), (int)ReadStatus.Unprocessed, SqlText(simNo));
                    }
                    else
                    {
                        // A part is handled when it has a part number or a sender; otherwise
                        // nothing is queued, but the index is still reported as a success.
                        if (objSMSMessage.PartNo > 0 || objSMSMessage.Sender != "")
                        {
                            // On the last part (PartNo equals TotalPart), the stored parts are
                            // joined in front of its text; e.g. stored "Hel" and "lo " plus a
                            // final "world" gives "Hello world".
                            if (objSMSMessage.PartNo == objSMSMessage.TotalPart)
                            {
                                // Concat the text before save - Then Save
                                string txt = "";

                                // This query runs now, before the batch below executes, so it
                                // finds only parts saved by earlier calls.
                                List<SMSRecieved> mesg = GetRecievedMessages(objSMSMessage);

                                foreach (SMSRecieved item in mesg)
                                {
                                    txt += item.SMSText;
                                }
                                objSMSMessage.Message = txt + objSMSMessage.Message;

                                objSMSMessage.ReadStatus = (int)ReadStatus.Unprocessed;
                                // The joined message is inserted as Unprocessed, and delete
                                // statements for the stored parts are then appended after it in
                                // the same batch.
                                InsertStringPart(simNo, objSMSMessage, ref sql, ref time, conn);
                                
                                
                                //delete part messages
                                DeletePartMessage(mesg, ref sqlToExecute); 
                            }
                            else
                            {
                                // A part that is not the last is kept as PartMessage, so the query
                                // for the last part can find it and join it.
                                objSMSMessage.ReadStatus = (int)ReadStatus.PartMessage;    

                                //Only Save
                                InsertStringPart(simNo, objSMSMessage, ref sql, ref time, conn);
                            }
                        }
                        else
                        {
                            
                            rValue.indexValue = objSMSMessage.Index;
                            rValue.isSuccess = true;
              
                        }
                    }
                    
                    // For skipped parts sql is still empty, so this appends nothing; success here
                    // only means the statement was queued.
                    sqlToExecute.Append(sql);                    

                    rValue.indexValue = objSMSMessage.Index;
                    rValue.isSuccess = true;
                    
                }
                catch (Exception ex)
                {
                    // A failed message gets an empty index and isSuccess is not set here.
                    rValue.indexValue = "";
                    LogWriter.WriteLog("Error: " + ex.Message);
                }
                returnValues.Add(rValue);
            }

            // The database is not called when no statements were queued.
            if (sqlToExecute.ToString() != "")
            {
                conn.ExecuteNonQuery("Begin " + sqlToExecute.ToString() + " End;");
            }
          }
          catch (Exception ex)
          {
              LogWriter.WriteLog("Error: " + ex.Message);
              // If the batch throws, every message in it is reported as failed with an empty
              // index.
              foreach (ReturnValue rValue in returnValues)
              {
                  rValue.isSuccess = false;
                  rValue.indexValue = "";
              }
          }
            finally
            { 
                conn.Close(); 
            }

            return returnValues;
        }

        /// <summary>
        /// Adds one delete for each stored part, matched by row ID, to the shared batch.
        /// </summary>
        private void DeletePartMessage(List<SMSRecieved> recMessage, ref StringBuilder stringBuilder)
        {
            string sql;
            foreach (SMSRecieved item in recMessage)
            {
                sql = string.Format("Delete SMSRecieved where ID={0};", item.ID);
                stringBuilder.Append(sql);
            }
        }

        /// <summary>
        /// Sets sql through ref to the insert for a part or for a joined message. RecievedDate is
        /// the parsed modem time that is passed in, and SystemDate is the current time formatted
        /// for the database type.
        /// </summary>
        private static void InsertStringPart(string simNo, SingleMessage msg, ref string sql, ref DateTime date, CommonConnection conn)
        {
            string dbTime =DateFormater.DateTimeForQuery(DateTime.Now, conn.DatabaseType);

            sql = string.Format(@"INSERT INTO [SMSRecieved]([SMSIndex],[RecievedDate],[SMSText],[FromMobileNumber],[Status],SimNumber,PartNo,PartMsgReference,TotalPart,SystemDate)
                                                        VALUES({0},'{1}',N'{2}','{3}',{4},'{5}',{6},{7},{8},{9});"
                , msg.Index , date,
                msg.Message.Replace("'", "''"), SqlText(msg.Sender), msg.ReadStatus, SqlText(simNo),
                msg.PartNo, msg.RefNumber, msg.TotalPart,dbTime);
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; a null value
        /// stays null, which string.Format renders as empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        internal List<SentSMS> GetUnsentSms(string simNumber)
        {
            string sql = "";
            // ChunkOfSMS limits how many rows are fetched. A missing or empty setting gives 0,
            // which the queries replace with 20, and a non-numeric value throws from
            // Convert.ToInt32.
            string chunk = ConfigurationManager.AppSettings["ChunkOfSMS"];
            int numOfSMS = !string.IsNullOrEmpty(chunk) ? Convert.ToInt32(chunk) : 0;

            // Oracle limits the rows with rownum and length(), and other providers use top and
            // len(); both pick Status 0 rows for this SIM whose MobileNumber is longer than one
            // character.
            if (CommonConnection.DbProvider == DatabaseType.Oracle.ToString())
                sql = string.Format("Select * from SMSSent where simNumber ='{1}' and Status=0 and  length(MobileNumber)>1 and rownum<={0}", (numOfSMS == 0) ? 20 : numOfSMS, SqlText(simNumber));
            else
                sql = string.Format("Select top {0} * from SMSSent where simNumber ='{1}' and Status=0 and  len(MobileNumber)>1", (numOfSMS == 0) ? 20 : numOfSMS, SqlText(simNumber));
            return Data<SentSMS>.DataSource(sql);
        }

        private List<SMSRecieved> GetRecievedMessages(SingleMessage msg)
        {
            string sql = "";
            // Parts are matched on sender and reference and ordered by PartNo. Only the non-Oracle
            // query also requires RecievedDate to be no more than one day before the current
            // part's date.
            if (CommonConnection.DbProvider == DatabaseType.Oracle.ToString())
                sql = string.Format("Select * from SMSRecieved Where FromMobileNumber='{0}' and PartMsgReference={1} order by partNo", SqlText(msg.Sender), msg.RefNumber, DateTime.Parse(msg.Date));
            else
                sql = string.Format("Select * from SMSRecieved Where FromMobileNumber='{0}' and PartMsgReference={1} and DATEADD(day,1,RecievedDate)>='{2}' order by partNo", SqlText(msg.Sender), msg.RefNumber, DateTime.Parse(msg.Date));
            return Data<SMSRecieved>.DataSource(sql);
        }

        /// <summary>
        /// Writes the item's status, try count and message reference back to its row and stamps
        /// DeliveryDateTime with the current time. Errors are only logged, so the caller is not
        /// told.
        /// </summary>
        internal void UpdateSentTable(SentSMS item)
        {
            CommonConnection conn = new CommonConnection();
          try
          {
              string deliveryTime = DateFormater.DateTimeForQuery(DateTime.Now, conn.DatabaseType);

            string sql = string.Format("Update SMSSent set  Status={1},NoOfTry={2},MessageReference={3},DeliveryDateTime={4} where Id={0}", item.ID, item.Status, item.NoOfTry, item.MessageReference, deliveryTime);

            conn.ExecuteNonQuery(sql);
          }
          catch (Exception ex)
          {
              LogWriter.WriteLog("Update Sent Table:"+ex.Message);
          }
            finally
            { conn.Close();}
        }
    }
}
