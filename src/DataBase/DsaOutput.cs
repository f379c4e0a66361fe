/*
 * Writes result records to an XML output file and reads them back one at a time. OpenForWrite
 * replaces the file at the configured output path and leaves a drive element and a driveData
 * element open. Each SaveLogItem appends one result element holding logFile and data, and Close
 * ends both open elements. Reading is separate: OpenForRead checks the root and its version and
 * stops on the first result, then each ReadNextResult returns that result's two texts and moves
 * on.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Welvitor.DataBase
{
		/// <summary>
		/// Writes drive results to the XML output file and reads them back.
		/// </summary>
		public class DsaOutput
		{
				/// <summary>
				/// Open between OpenForWrite and Close; null otherwise, including after a failed
				/// open.
				/// </summary>
				private XmlTextWriter xmlOut = null;
				private XmlTextReader xmlIn = null;

				internal void Close()
				{
						if( xmlOut != null )
						{
								lock(this)
								{
										// The two end calls close driveData and then drive, the
										// elements OpenForWrite opened.
										xmlOut.WriteEndElement();
										xmlOut.WriteEndElement();
										xmlOut.Close();
										xmlOut = null;
								}
						}

						if( xmlIn != null ) 
						{
								xmlIn.Close();
								xmlIn = null;
						}
				}

				internal bool OpenForWrite()
				{
						string fileName = Configuration.FilePathInfo.Output;

						try 
						{
								// Any existing output file is deleted, so each write session
								// starts a new file.
								if( File.Exists( fileName ) ) File.Delete( fileName );

								// A null encoding makes XmlTextWriter write UTF-8 and leave the
								// encoding out of the declaration.
								xmlOut = new XmlTextWriter( fileName, null );
								xmlOut.Formatting = Formatting.Indented;
								xmlOut.Indentation = 3;
								xmlOut.WriteStartDocument();
								xmlOut.WriteStartElement( "drive" );
								xmlOut.WriteAttributeString( "version", "1.0" );
								xmlOut.WriteStartElement( "driveData" );
						}
						catch
						{
								// After a failure the writer is null, so SaveLogItem throws inside
								// its try and returns false, and Close writes nothing.
								if( xmlOut != null ) xmlOut.Close();
								xmlOut = null;
								return false;
						}
						return true;
				}

				internal bool SaveLogItem( string logFile, string logData )
				{
						try
						{
								lock(this)
								{
										// Each call writes one whole result element under the
										// lock, so concurrent callers' elements do not interleave
										// and Close cannot end the document partway through one.
										xmlOut.WriteStartElement( "result" );
										xmlOut.WriteElementString( "logFile", logFile );
										xmlOut.WriteElementString( "data", logData );
										// done
										xmlOut.WriteEndElement();
								}
						}
						catch
						{
								return false;
						}
						return true;
				}
				

				internal bool OpenForRead( string fileName )
				{
						// A missing file returns false without a message; format errors below show
						// a message box.
						if( !File.Exists( fileName ) ) return false;
						try
						{
								xmlIn = new XmlTextReader( fileName );
								// A null XmlResolver stops the reader from resolving external
								// resources such as a DTD.
								xmlIn.XmlResolver = null;
								xmlIn.WhitespaceHandling = WhitespaceHandling.None;

								// read to the drive element
								while( xmlIn.Read() )
								{
										if( xmlIn.NodeType == XmlNodeType.Element &&
												xmlIn.Name == "drive" ) break;
								}
								// Reaching EOF here means no drive element was found.
								if( xmlIn.EOF ) throw new ApplicationException( "Not a WAMS output file" );

								// check the version
								string version = xmlIn.GetAttribute( "version" );
								if( version == null || version != "1.0" )
								{
										throw new ApplicationException( "Missing or incorrect version" );
								}

								// move to the driveData element
								while( xmlIn.Read() )
								{
										if( xmlIn.NodeType == XmlNodeType.Element &&
												xmlIn.Name == "driveData" ) break;
								}
								if( xmlIn.EOF ) throw new ApplicationException( "driveData element missing" );

								// read to the first result file
								while( xmlIn.Read() )
								{
										// After this loop the reader sits on the first result
										// element, the position ReadNextResult expects.
										if( xmlIn.NodeType == XmlNodeType.Element &&
												xmlIn.Name == "result" ) break;
								}

								// EOF?
								if( xmlIn.EOF ) 
								{
										// A file with no results is closed and reported as false
										// without a message.
										xmlIn.Close();
										xmlIn = null;
										return false;
								}
						}
						catch( Exception ex )
						{
								MessageBox.Show( ex.Message, "CSV Export" );
								if( xmlIn != null ) 
								{
										xmlIn.Close();
										xmlIn = null;
								}
								return false;
						}

						return true;
				}

				internal bool ReadNextResult( ref string logFile, ref string data )
				{
						// See if there is no more
						if( xmlIn == null || xmlIn.EOF ||
								xmlIn.Name != "result" ) return false;
				
						// move to the logFile element
						while( xmlIn.Read() )
						{
								// Works only while the reader sits on a result element;
								// OpenForRead and each earlier call leave it there.
								if( xmlIn.NodeType == XmlNodeType.Element &&
										xmlIn.Name == "logFile" ) break;
						}
						if( xmlIn.EOF ) return false;

						// read the logFile
						logFile = xmlIn.ReadString();

						// move to the data element
						while( xmlIn.Read() )
						{
								if( xmlIn.NodeType == XmlNodeType.Element &&
										xmlIn.Name == "data" ) break;
						}
						if( xmlIn.EOF ) return false;

						// read the data
						data = xmlIn.ReadString();

						// read to the next result
						while( xmlIn.Read() )
						{
								// Leaves the reader on the next result element or at EOF, where
								// the next call returns false at its first check.
								if( xmlIn.NodeType == XmlNodeType.Element &&
										xmlIn.Name == "result" ) break;
						}

						return true;
				}
		}
}
