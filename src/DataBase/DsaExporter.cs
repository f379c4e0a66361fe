/*
 * Turns comma-separated log lines into CSV rows or space-separated rows, one per log line, using a
 * per-column format list, and writes the CSV rows to files in an export directory. DsaExportItem
 * holds one column's header, format, decimals and scale. DsaExportCollection maps log fields to
 * those columns by index, and its Header gives the two header lines. DsaExporter works only
 * between RecordStart and RecordStop: the first row for a file name in a session recreates the
 * file with a header, and later rows are appended.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Collections.Specialized;
using Welvitor.SequenceLib;
using Welvitor;

namespace Welvitor.DataBase
{
		/// <summary>
		/// Describes one exported column: its header and how its value is formatted.
		/// </summary>
		/// 
		class DsaExportItem
		{
				/// <summary>
				/// String fields are truncated, Number fields are parsed and scaled, Date fields
				/// are held for the next Time field, and Time fields write the date and time as two
				/// columns.
				/// </summary>
				internal enum FormatTypes
				{
						String,
						Number,
						Date,
						Time
				};


				private FormatTypes formatType;
				private string header;
				/// <summary>
				/// A decimals value of 0 makes numbers print as truncated integers; a scale value
				/// multiplies the parsed number before formatting.
				/// </summary>
				private int decimals = 0;
				private int scale = 1;

				internal DsaExportItem( string header, FormatTypes type )
				{
						this.header = header;
						formatType = type;
				}

				internal DsaExportItem( string header, FormatTypes type, int decimals, int scale ) : this( header, type )
				{
						this.decimals = decimals;
						this.scale = scale;
				}

				internal FormatTypes FormatType
				{
						get	{ return formatType; }
				}

				internal int Decimals
				{
						get { return decimals; }
				}

				internal string Header
				{
						get { return header; }
				}

				internal int Scale
				{
						get	{ return scale; }
				}
		}


		class DsaExportCollection
		{
				private const string _actixTerminator = " TEMPLATE";

				private DsaExportItem[] exportList;
				private string testType;
				/// <summary>
				/// Holds the split parts of the last Date field for the Time column that reads
				/// them; String, Number and Time columns reset it, so a Time column must come
				/// straight after its Date column.
				/// </summary>
				private string[] dateArray = null;

				internal DsaExportCollection( string testType, DsaExportItem[] exportList )
				{
						this.testType = testType;
						this.exportList = exportList;
				}

				/// <summary>
				/// Copies field 0 unchanged, then formats field i by exportList[i]. Missing fields
				/// give empty columns, and log fields past the end of exportList are dropped. A
				/// Date column writes nothing itself; its paired Time column writes two.
				/// </summary>
				internal string LogToCsv( string log )
				{
						string[] logParts = log.Split( new char[] { ',' } );
						StringBuilder sb = new StringBuilder();
						sb.Append( logParts[ 0 ] );

						for( int i = 1; i < exportList.Length; i++ )
						{
								if( i >= logParts.Length ) 
								{
										sb.Append( ',' );
										continue;
								}

								string item = logParts[ i ];
								switch( exportList[ i ].FormatType )
								{
										case DsaExportItem.FormatTypes.String:
												dateArray = null;
												// Caps text at 255 characters.
												int length = item.Length > 255 ? 255 : item.Length;
												sb.Append( "," + item.Substring( 0, length ) );
												break;

										case DsaExportItem.FormatTypes.Number:
												dateArray = null;
												sb.Append( ',' );
												// "-Infinity" is written as -1 without scaling.
												if( item == "-Infinity" ) 
												{
														sb.Append( "-1" );
														break;
												}

												int decimalPlaces = exportList[ i ].Decimals;
												int scale = exportList[ i ].Scale;
												double number = 0.0;

												try
												{
														number = double.Parse( item, CultureInfo.InvariantCulture );
												}
												catch
												{
														// An unparseable field becomes -1 before scaling, so
														// with scale 10 it is written as -10.
														number = -1.0;
												}
												number *= scale;

												// With input "1.5" and scale 10, decimals 0 gives
												// "15" and decimals 2 gives "15.00"; the int cast
												// truncates toward zero.
												if( decimalPlaces == 0 ) sb.Append( (int)number );
												else sb.Append( number.ToString( "f" + decimalPlaces, CultureInfo.InvariantCulture ) );
												break;

										case DsaExportItem.FormatTypes.Date:
												dateArray = item.Split( new char[] { '/' } );
												break;

										case DsaExportItem.FormatTypes.Time:
												sb.Append( ',' );

												string[] timeParts = item.Split( new char[] { ':' } );
												// Date parts are read as year, month and day, and
												// time parts as hour, minute and second; each must
												// be an integer.
												DateTime time = new DateTime( int.Parse( dateArray[0] ), int.Parse( dateArray[1] ), int.Parse( dateArray[2] ), 
														int.Parse( timeParts[0] ), int.Parse( timeParts[1] ), int.Parse( timeParts[2] ) );
										
												// ToLocalTime treats this unspecified-kind value as
												// UTC.
												if( !Configuration.Export.ExportTimeAsUTC ) time = time.ToLocalTime();

												// With invariant formats, "d" gives MM/dd/yyyy and
												// "T" gives HH:mm:ss.
												sb.Append( time.ToString( "d", DateTimeFormatInfo.InvariantInfo ) );
												sb.Append( ',' );
												sb.Append( time.ToString( "T", DateTimeFormatInfo.InvariantInfo ) );
												dateArray = null;
												break;
								}
						}
						sb.Append( "\r\n" );

						return sb.ToString();
				}

				/// <summary>
				/// Needs at least nine fields, and field 3 must split on '/' into exactly four
				/// parts, the last being UTC seconds; otherwise it returns null with utcTime 0 and
				/// an empty testName. The output starts with the seconds, followed by values from
				/// column 8 on; Date and Time columns add nothing.
				/// </summary>
				internal string LogToFirehunter( string log, out long utcTime, out string testName )
				{
						utcTime = 0;
						testName = "";

						string[] logParts = log.Split( new char[] { ',' } );
						if( logParts.Length <= 8 ) return null;

						string[] timeParts = logParts[3].Split( new char[] { '/' } );
						if( timeParts.Length != 4 ) return null;

						// get UTC time in seconds
						utcTime = long.Parse( timeParts[ 3 ] );
						testName = logParts[ 2 ];

						StringBuilder sb = new StringBuilder();
						sb.Append( utcTime + " " );

						for( int i = 8; i < exportList.Length; i++ )
						{
								if( i >= logParts.Length ) 
								{
										sb.Append( "NOVALUE " );
										continue;
								}

								string item = logParts[ i ];
								switch( exportList[ i ].FormatType )
								{
										case DsaExportItem.FormatTypes.String:
												// strings are not exported
												sb.Append( "NOVALUE " );
												break;

										case DsaExportItem.FormatTypes.Number:
												if( item == "-Infinity" ) 
												{
														sb.Append( "NOVALUE " );
														break;
												}

												int decimalPlaces = exportList[ i ].Decimals;
												int scale = exportList[ i ].Scale;
												double number = 0.0;

												// exceptions thrown because of null values and scientific notation
												try
												{
														number = double.Parse( item, CultureInfo.InvariantCulture );
												}
												catch
												{
														number = -1.0;
												}
												
												number *= scale;

												if( decimalPlaces == 0 ) sb.Append( (int)number + " " );
												else sb.Append( number.ToString( "f" + decimalPlaces, CultureInfo.InvariantCulture ) + " " );
												break;
								}
						}
						// Trim drops the trailing space left by the last value.
						string result = sb.ToString().Trim();
						return( result + "\r\n" );
				}

				internal string Header
				{
						get
						{
								StringBuilder sb = new StringBuilder();
								// The first line is the test type with underscores turned into
								// spaces, plus " TEMPLATE"; the second line joins the column
								// headers. exportList must not be empty.
								sb.Append( testType.Replace( "_", " " ) + _actixTerminator );
								sb.Append( "\r\n" );
								sb.Append( exportList[ 0 ].Header );
								for( int i = 1; i < exportList.Length; i++ )
								{
										sb.Append( "," + exportList[ i ].Header );
								}
								sb.Append( "\r\n" );
								return sb.ToString();
						}
				}
		}

		/// <summary>
		/// Handles CSV Export.
		/// </summary>
		class DsaExporter
		{
				/// <summary>
				/// Records the file paths started since RecordStart; only a key's presence matters,
				/// and its value is empty.
				/// </summary>
				private StringDictionary activeFiles = new StringDictionary();
				private string exportDirectory = null;

				internal bool RecordStart( string exportDirectory )
				{
						// Clearing the set makes the next write to each file recreate it with a
						// fresh header.
						activeFiles.Clear();
						this.exportDirectory = exportDirectory;
						return true;
				}

				internal void RecordStop()
				{
						if( exportDirectory == null ) return;

						activeFiles.Clear();
						exportDirectory = null;
				}

				/// <summary>
				/// Overwrites the file with the two header lines and returns false on any write
				/// failure; ExportCsvLog ignores this result.
				/// </summary>
				private bool ExportCsvHeader( DsaExportCollection exportInfo, string fileName )
				{
						if( exportDirectory == null ) return false;

						StreamWriter output = null;

						try 
						{
								output = new StreamWriter( fileName, false, Encoding.ASCII ); 
								output.Write( exportInfo.Header );
						}
						catch 
						{
								return false;
						}
						finally 
						{
								if( output != null ) output.Close();
						}

						return true;
				}

				internal bool ExportCsvLog( string prefix, string logFile, string logData )
				{
						if( exportDirectory == null ) return false;

						// attempt to get the associated library item from the log data
						int commaIndex = logData.IndexOf( ',' );
						// The text before the first comma is the library key, so a missing comma
						// or a leading comma rejects the line.
						if( commaIndex <= 0 ) return false;

						LibItem item = Core.SequencerLibrary[ logData.Substring( 0, commaIndex ) ];
						if( item == null ) return false;

						// attempt to get the csv export info from the library item
						DsaExportCollection exportInfo = item.DsaExportFormats;
						if( exportInfo == null ) return false;

						// make sure the file doesn't exist and put it into our list
						StringBuilder sb = new StringBuilder();

						// For example, prefix "A" and logFile "run" give "A_run.csv".
						if( prefix != null && prefix.Length > 0 ) sb.AppendFormat( "{0}_", prefix );
						sb.AppendFormat( "{0}.csv", logFile );
						
						string logFileName = Path.Combine( exportDirectory, sb.ToString() );

						// On the first write in a session, any old file is deleted, the header is
						// written and the path is recorded; later calls only append.
						if( activeFiles[ logFileName ] == null ) 
						{
								if( File.Exists( logFileName ) ) File.Delete( logFileName );
								ExportCsvHeader( exportInfo, logFileName );
								activeFiles.Add( logFileName, "" );
						}


						StreamWriter output = null;

						try 
						{
								// The file is reopened in append mode and closed for every row.
								output = new StreamWriter( logFileName, 
										true, Encoding.ASCII ); 
								output.Write( exportInfo.LogToCsv( logData ) );
						}
						catch 
						{
								return false;
						}
						finally 
						{
								if( output != null ) output.Close();
						}

						return true;
				}
		}
	}
