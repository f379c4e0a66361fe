using System;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Text;
using Welvitor.SequenceLib;
using Welvitor;

namespace Welvitor.DataBase
{
		/// <summary>
		/// Exports single results as text files and hands them to an FTP transfer program.
		/// </summary>
		class Firehunter
		{
				private string targetUrl;
				private string targetDir;
				private string user;
				private string password;
				private string srcIP;
				private string targetIP = null;
				private string exportDirectory = null;
				private string prefix;

				internal bool StartFtpExporter( string targetUrl, string targetDir, 
						string user, string password, string srcIP )
				{
						this.targetUrl = targetUrl;
						this.targetDir = targetDir;
						this.user = user;
						this.password = password;
						this.srcIP = srcIP;
		
						// check for nulls
						if( this.user.Trim().Length == 0 ) this.user = "ftp";
						if( this.password.Trim().Length == 0 ) this.password = "ftp";
						if( this.targetDir.Trim().Length == 0 ) this.targetDir = ".";

						targetIP = null;

						// Get the ip address of the target
						System.Net.IPHostEntry hostEntry = Dns.GetHostByName( targetUrl );
						IPAddress[] addressList = hostEntry.AddressList;
						// Only the first resolved address is used. With none, targetIP stays null
						// and ExportItem writes files without sending them.
						if( addressList.Length > 0 ) targetIP = addressList[ 0 ].ToString();

						if( !Directory.Exists( Configuration.FilePathInfo.FirehunterFolder ) )
								Directory.CreateDirectory( Configuration.FilePathInfo.FirehunterFolder );

						return RecordStart( Configuration.FilePathInfo.FirehunterFolder );
				}


				internal bool RecordStart( string exportDirectory )
				{
						prefix = Configuration.Export.Prefix;
						this.exportDirectory = exportDirectory;
						return true;
				}

				internal bool ExportItem( string logFile, string logData )
				{
						// attempt to get the associated library item from the log data
						int commaIndex = logData.IndexOf( ',' );
						if( commaIndex <= 0 ) return false;

						LibItem item = Core.SequencerLibrary[ logData.Substring( 0, commaIndex ) ];
						if( item == null ) return false;

						// attempt to get the Fire Hunter export info from the library item
						DsaExportCollection exportInfo = item.DsaExportFormats;
						if( exportInfo == null ) return false;

						long utcTime;
						string testName;
						string dataString = exportInfo.LogToFirehunter( logData, out utcTime, out testName );

						// Lines that LogToFirehunter rejects, or that have an empty test name, are
						// not written.
						if( dataString == null || testName.Length == 0 ) return false;

						// build the log file name
						StringBuilder sb = new StringBuilder();

						// The prefix comes from RecordStart. Prefix P, test T and time 1000 give
						// P_T_1000.txt.
						if( prefix.Length > 0 ) sb.AppendFormat( "{0}_", prefix );
						sb.AppendFormat( "{0}_{1}.txt", testName, utcTime );
						string realLogFile = sb.ToString();

						// write it out
						StreamWriter output = null;
						
						try 
						{
								output = new StreamWriter( Path.Combine( exportDirectory, realLogFile ), 
										false, Encoding.ASCII ); 
								output.Write( dataString );
						}
						catch 
						{
								return false;
						}
						finally 
						{
								if( output != null ) output.Close();
						}

						// an export with no FTP target (Options' Export QOS) keeps its files
						if( targetIP == null ) return true;

						// We use SetCurrentDirectory(), as there is no way to specify a different error log for 
						// the transfer program other than by passing in the full path.
						
						string savedCurrentDir = Directory.GetCurrentDirectory();
						Directory.SetCurrentDirectory( exportDirectory );
						
						// The error log is named per test only, so every export of one test shares
						// it.
						string errorLog = testName + ".ftperr";

						// now we start the ftp export
						string arguments = String.Format( "-e {0} -u {1} -w {2} -h {3} -f {4} -a {5} -i {6} -b 1 -t 30 -p 1 -z 1", 
										QuoteArgument( errorLog ), QuoteArgument( user ), QuoteArgument( password ), QuoteArgument( targetIP ),
										QuoteArgument( targetDir ), QuoteArgument( realLogFile ), QuoteArgument( srcIP ) );

						string programPath = Path.Combine( Core.UserTestPath, "BINDINGFTP.exe" );
						if( !File.Exists( programPath ) )
						{
								// The current directory is restored on this early return as well.
								Directory.SetCurrentDirectory( savedCurrentDir );
								return false;
						}

						ProcessStartInfo startInfo = new ProcessStartInfo();
						startInfo.FileName = programPath;
						startInfo.Arguments = arguments;
						startInfo.UseShellExecute = true;
						startInfo.WindowStyle = ProcessWindowStyle.Minimized;
				
						Process p = Process.Start( startInfo );
						// only wait for 45 seconds, since the transfer program may not
						// quit when there is a file transfer error
						p.WaitForExit( 45 * 1000 );
						p.Close();

						Directory.SetCurrentDirectory( savedCurrentDir );
						
						// now delete the realLog file since the exporter will timeout...
						// it may leave it around if it hasn't timed out yet...
						try
						{
								// The file is removed after the wait; a failed delete is ignored.
								System.IO.File.Delete( Path.Combine( exportDirectory, realLogFile ) );
						}
						catch {}
						
						return true;
				}

				/// <summary>
				/// Quotes a command line argument when it is empty or holds spaces or quotes.
				/// </summary>
				internal static string QuoteArgument( string value )
				{
						// Uses the Windows command-line quoting rules, where backslashes are
						// doubled only before a quote or the closing quote. For example, a b\
						// becomes "a b\\" and x"y becomes "x\"y". Null gives nothing, while an
						// empty value gives "" so the argument keeps its place.
						if( value == null ) return "";
						if( value.Length > 0 && value.IndexOfAny( new char[] { ' ', '\t', '"' } ) < 0 ) return value;

						StringBuilder sb = new StringBuilder();
						sb.Append( '"' );
						int backslashes = 0;
						foreach( char c in value )
						{
								if( c == '\\' )
								{
										backslashes++;
								}
								else if( c == '"' )
								{
										sb.Append( '\\', backslashes * 2 + 1 );
										sb.Append( '"' );
										backslashes = 0;
								}
								else
								{
										sb.Append( '\\', backslashes );
										sb.Append( c );
										backslashes = 0;
								}
						}
						sb.Append( '\\', backslashes * 2 );
						sb.Append( '"' );
						return sb.ToString();
				}
		}
}
