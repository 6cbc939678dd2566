/*
 * Database access wrapper holding two lazily created connections. MainConn is built from a fixed
 * connection string and Conn from the Custmerconn app setting. Each helper opens its connection if
 * it is closed, runs one SQL text and closes it in finally, turning any failure into a fallback
 * value: false, null, an empty string or 0. The reader methods instead leave the connection open
 * under CommandBehavior.CloseConnection, so closing the returned reader releases it. Calls on one
 * instance share the same SqlConnection objects.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace obnoro
{
	public class Connection
	{
		public SqlConnection MainConn;
		public SqlConnection Conn;

		#region 数据库连接处理
        public void OpenMainConn()
        {
            // The connection is created once per instance and reused; only a Closed connection is
            // reopened.
            if (MainConn == null)
            {
                MainConn = new SqlConnection("server=.;database=LORMETODataMaster;user id=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;");
            }
            if (MainConn.State == ConnectionState.Closed)
            {
                MainConn.Open();
            }
        }
		public void CloseMainConn()
		{
			if(MainConn != null)
			{
				MainConn.Close();
			}
		}
	
		public bool ExecSql_Main(string strSql)
		{
			try
			{
				this.OpenMainConn();
				SqlCommand Command = new SqlCommand(strSql, this.MainConn);
				Command.ExecuteNonQuery();
				Command.Dispose();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				this.CloseMainConn();
			}
		}
		public SqlDataReader GetDataReader_Main(string strSql)
		{
			try
			{
				this.OpenMainConn();
				SqlCommand Command = new SqlCommand(strSql, this.MainConn);
				// CloseConnection ties the connection's lifetime to the returned reader. On
				// failure the connection is closed here and null is returned.
				SqlDataReader Reader = Command.ExecuteReader(CommandBehavior.CloseConnection);
				Command.Dispose();
				return Reader;
			}
			catch
			{
				this.CloseMainConn();
				return null;
			}
		}
		public string GetScalar_Main(string strSql)
		{
			try
			{
				this.OpenMainConn();
				SqlCommand Command = new SqlCommand(strSql, this.MainConn);
				// Convert.ToString turns a null or DBNull scalar into an empty string, the same
				// value returned on failure, so the two cases look alike to callers.
				string Result = Convert.ToString(Command.ExecuteScalar());
				Command.Dispose();
				return Result;
			}
			catch
			{
				return string.Empty;
			}
			finally
			{
				this.CloseMainConn();
			}
		}
        #endregion

        #region 数据库（客户）连接处理
        public void OpenConn()
        {
            if (Conn == null)
            {
                // A missing Custmerconn key makes ToString throw here; callers inside try blocks
                // then return their fallback value.
                Conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["Custmerconn"].ToString());
            }
            if (Conn.State == ConnectionState.Closed)
            {
                Conn.Open();
            }
        }
		public void CloseConn()
		{
			if(Conn != null)
			{
				Conn.Close();
			}
		}
		
		public bool ExecSql(string strSql)
		{
			try
			{
				this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				Command.ExecuteNonQuery();
				Command.Dispose();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				this.CloseConn();
			}
		}

		public DataSet GetDataSet(string strSql, string strDataSetName)
		{
			try
			{
                this.OpenConn();
				DataSet MyDataSet = new DataSet();
				SqlDataAdapter DataCommand = new SqlDataAdapter(strSql, this.Conn);
				// Fill stores the rows under the given table name, which GetColumns relies on when
				// it reads the "Data" table.
				DataCommand.Fill(MyDataSet, strDataSetName);
				DataCommand.Dispose();
				return MyDataSet;
			}
			catch
			{
				return null;
			}
			finally
			{
				this.CloseConn();
			}
		}

		public DataTable GetDataTable(string strSql)
		{
			try
			{
                this.OpenConn();
				DataTable MyTable = new DataTable();
				SqlDataAdapter DataCommand = new SqlDataAdapter(strSql, this.Conn);
				DataCommand.Fill(MyTable);
				DataCommand.Dispose();
				return MyTable;
			}
			catch
			{
				return null;
			}
			finally
			{
				this.CloseConn();
			}
		}
		
		public SqlDataReader GetDataReader(string strSql)
		{
			try
			{
                this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				SqlDataReader Reader = Command.ExecuteReader(CommandBehavior.CloseConnection);
				Command.Dispose();
				return Reader;
			}
			catch
			{
				this.CloseConn();
				return null;
			}
		}

		public string GetScalar(string strSql)
		{
			try
			{
                this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				string Result = Convert.ToString(Command.ExecuteScalar());
				Command.Dispose();
				return Result;
			}
			catch
			{
				return string.Empty;
			}
			finally
			{
				this.CloseConn();
			}
		}

		public string[] GetColumns(string strSql)
		{
			try
			{
                this.OpenConn();
				// GetDataSet opens and closes Conn itself. Only the first row is read: a query
				// with columns A and B and first-row values 1 and 2 returns {"1","2"}. DBNull
				// values become empty strings; with no rows, Rows[0] throws and null is returned.
				DataSet myDs = this.GetDataSet(strSql, "Data");
				int Cols = myDs.Tables["Data"].Columns.Count;
				string[] Columns = new string[Cols];
				if(Cols > 0)
				{
					for(int i = 0; i < Cols; i++)
					{
						Columns[i] = myDs.Tables["Data"].Rows[0][i].ToString();
					}
				}
				myDs.Dispose();
				return Columns;
			}
			catch
			{
				return null;
			}
			finally
			{
				this.CloseConn();
			}
		}

		public int GetiScalar(string strSql)
		{
			try
			{
                this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				// No rows and any failure both give 0; a NULL value throws in Convert.ToInt32, so
				// it also ends as 0.
				int Result = Convert.ToInt32(Command.ExecuteScalar());
				Command.Dispose();
				return Result;
			}
			catch
			{
				return 0;
			}
			finally
			{
				this.CloseConn();
			}
		}
		public int GetsRows(string strSql)
		{
			try
			{
				int SumOfRows = 0;
                this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				SqlDataReader Reader = Command.ExecuteReader();
				while(Reader.Read())
				{
					// The first column is summed over all rows, so values 3, 4 and 5 give 12.
					SumOfRows += Convert.ToInt32(Reader[0]);
				}
				Reader.Close();
				Command.Dispose();
				return SumOfRows;
			}
			catch
			{
				return 0;
			}
			finally
			{
				this.CloseConn();
			}
		}

		public int GetiRows(string strSql)
		{
			try
			{
				int SumOfRows = 0;
                this.OpenConn();
				SqlCommand Command = new SqlCommand(strSql, this.Conn);
				SqlDataReader Reader = Command.ExecuteReader();
				while(Reader.Read())
				{
                    // GetiRows counts rows instead of summing a value, so those same three rows
                    // give 3.
                    ++SumOfRows;
				}
				Reader.Close();
				Command.Dispose();
				return SumOfRows;
			}
			catch
			{
				return 0;
			}
			finally
			{
				this.CloseConn();
			}
		}
        #endregion
    }
}
