/*
 * Turns a stored print job into settings and graphic layers on a printer SDK object. buildPrintJob
 * walks the job's sides and, within each side, its data layers. It sets per-side orientation,
 * rotation, K mode and sharpness, loads each layer's graphic from a ZBRFile and builds it on the
 * SDK, then sets the job-wide card, source and destination options. buildMagJob reads the job's
 * magnetic-stripe records and applies the first one's encoding settings. deleteJob logs the reason
 * and soft-deletes the job by stamping its DeleteDate.
 */
using System;
using System.Linq;
using System.IO.Compression;
using System.Runtime.InteropServices;
using GallaVo.ObroRio;
using DRAVIREX;
using System.ServiceProcess;

namespace GallaVo
{
	public partial class ZBRFW
	{
		public partial class BLLJob : IDisposable
		{
			private partial class ProcessJobs
			{
				private void buildPrintJob(string printerAlias, int zpsActionID, EVVIFEN.IZBRSDK sdk, ref ObroRio.JOB_REC jobRec, ref bool isGraphic)
				{
					ZBRFile velnovoFile = null;

					try
					{
						//Get Graphics & Data Array
						//build job graphics & data

						if (jobRec.zpsActionID != 0)
						{
							// Reached only when the job record's action id is nonzero; otherwise
							// nothing is sent to the SDK.
							using (BLLJob bllJob = new BLLJob())
							{
								bool isZPL = false;
								// A model name containing "zpl", in any case, switches every
								// layer's data read to ReadZplData.
								if (System.Text.RegularExpressions.Regex.IsMatch(bllJob.getModel(zpsActionID), @"zpl", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
								{
									isZPL = true;
								}
								int iSideCount;
								ObroRio.JOB_SIDE_REC[] jobSideRec = null;
								iSideCount = bllJob.JobSideList(zpsActionID, ref jobSideRec);
								// With no sides, no SDK option is set at all, including the
								// job-wide ones after the loop.
								if (iSideCount > 0)
								{
									// Each side's options are sent as the lowercase names of their
									// enum members before that side's layers are built.
									foreach (ObroRio.JOB_SIDE_REC sideRec in jobSideRec)
									{
										//set job options for side
										sdk.JobControlOrientationSet((short)sideRec.side, Enum.GetName(typeof(ObroRio.ORIENTATION), sideRec.orientation).ToLower());
										sdk.JobControlRotationSet((short)sideRec.side, Enum.GetName(typeof(ObroRio.ROTATION), sideRec.rotation).ToLower());
										sdk.JobControlKModeSet((short)sideRec.side, sideRec.kMode);
										sdk.JobControlSharpnessSet((short)sideRec.side, Enum.GetName(typeof(ObroRio.SHARPNESS), sideRec.sharpness).ToLower());

										int iCount;
										ObroRio.JOB_DATA_REC[] jobDataRec = null;
										iCount = bllJob.JobDataList(zpsActionID, (short)sideRec.side, ref jobDataRec);
										if (iCount > 0)
										{
											//set printer image params
											using (BLLPrinterImage printerImage = new BLLPrinterImage())
											{
												// Image parameters are looked up by printer alias
												// once for each side that has layers. A failed
												// lookup is logged, and the side is still built with
												// whatever parameters the SDK already holds.
												ObroRio.PRINTER_IMAGE_PARAMS printerParams = new ObroRio.PRINTER_IMAGE_PARAMS();
												try
												{
													printerImage.GetRec(printerAlias, ref printerParams);
													if (printerParams != null)
													{
														sdk.SetImageParams = printerParams;
													}
												}
												catch (Exception ex)
												{
													Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
												}
											}

											foreach (ObroRio.JOB_DATA_REC dataRec in jobDataRec)
											{
												// One ZBRFile is created lazily and shared by
												// every side and layer of this job.
												if (velnovoFile == null)
												{
													velnovoFile = new ZBRFW.ZBRFile();
												}

												// Reset for every layer to the shared file's data
												// directory.
												sdk.SetDataDirectory = velnovoFile.GetDataDirectory;

												byte[] data = null;
												ObroRio.GRAPHIC_TYPE graphicType = ObroRio.GRAPHIC_TYPE.BMP;
												// Layers with a positive reference carry graphic
												// bytes read for this action; others are built with
												// null data and graphic type NA.
												if (dataRec.reference > 0)
												{
													int bytes;
													if (!isZPL)
													{
														data = velnovoFile.ReadData(zpsActionID, dataRec.reference, out bytes);
													}
													else
													{
														data = velnovoFile.ReadZplData(zpsActionID, dataRec.reference, out bytes);
													}
												}
												else
												{
													graphicType = ObroRio.GRAPHIC_TYPE.NA;
												}

												Logger.WriteToLog("BLLJob:ProcessJobs:buildPrintJob - Start of build graphics", Logger.LogLevel.Debug);
												sdk.BuildGraphicLayer((short)sideRec.side, (short)dataRec.printType, dataRec.x, dataRec.y, (short)dataRec.opacity
													, dataRec.fillColor, (short)graphicType, data, dataRec.reference, dataRec.kConvType);
												// A preheat of -255 skips both preheat settings. The
												// default print type sets the color preheat for the
												// whole job with no side argument, MonoK sets the
												// mono preheat for this side only, and other print
												// types set none.
												if (dataRec.preheat != -255)
												{
													Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:buildPrintJob - side:{0}, printType:{1}, preheat:{2}", sideRec.side, dataRec.printType, dataRec.preheat), Logger.LogLevel.Debug);
													if (dataRec.printType == default(ObroRio.PRINT_TYPE))
													{
														sdk.JobControlColorPreheatSet(dataRec.preheat);
													}
													else if (dataRec.printType == ObroRio.PRINT_TYPE.MonoK)
													{
														sdk.JobControlMonoPreheatSet((short)sideRec.side, dataRec.preheat);
													}
												}
												Logger.WriteToLog("BLLJob:ProcessJobs:buildPrintJob - End of build graphics", Logger.LogLevel.Debug);
												// Tells the caller that at least one layer was
												// built.
												isGraphic = true;
											} //end data loop
										}  //end if data
									}

									//set other job params
									sdk.JobControlDeleteAfterSet(jobRec.deleteAfter);
									sdk.JobControlCardTypeSet(jobRec.cardType.ToString());
									// Thickness is sent only when positive, so otherwise the SDK
									// keeps its own value.
									if (jobRec.thickness > 0)
									{
										sdk.JobControlCardThicknessSet(jobRec.thickness);
									}
									sdk.JobControlSourceSet((int)jobRec.source);

									sdk.JobControlDestinationSet(Enum.GetName(typeof(ObroRio.JOB_DESTINATION), jobRec.destination).ToLower());

								} //end if job_sides
							} //end bllJob
						} //end if zpsActionID
					}
					catch (COMException c)
					{
						Logger.WriteToLog(c.ToString(), Logger.LogLevel.Error);
						throw;
					}
					catch (Exception ex)
					{
						Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
						throw;
					}
				} //buildPrintJob

				private void buildMagJob(int zpsActionID, EVVIFEN.IZBRSDK sdk, ref ObroRio.JOB_MAG_REC[] jobMag, out int magCount)
				{
					try
					{
						using (BLLJob bllJob = new BLLJob())
						{
							// jobMag is filled by reference, so the caller keeps the records after
							// this method returns.
							magCount = bllJob.JobMagList(zpsActionID, ref jobMag);
						}
						if (magCount > 0)
						{
							// Only the first record's verify, coercivity and encoding type are
							// applied, even when several records exist.
							sdk.JobControlMagVerificationSet(jobMag[0].verify);
							sdk.JobControlMagCoercivitySet(Enum.GetName(typeof(ObroRio.MAG_COERCIVITY), jobMag[0].coercivity).ToLower());
							sdk.JobControlMagEncodeTypeSet(Enum.GetName(typeof(ObroRio.MAG_ENCODING_TYPE), jobMag[0].encodeType).ToLower());
						}
					}
					catch (COMException ex)
					{
						Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
						throw;
					}
					catch (Exception ex)
					{
						Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
						throw;
					}
				} //build jobMag

				private void deleteJob(string queueName, int zpsActionID, string reason)
				{
					try
					{
						Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:deleteJob - queueName:{0}, zpsActionID:{1}", queueName, zpsActionID), Logger.LogLevel.Info);

						//delete the job from the queue
						using (BLLJob bllJob = new BLLJob())
						{
							// The reason is logged against the queue before the job row is
							// changed.
							bllJob.LogEvent(queueName, reason);
						}
						//set job DeleteDate so that the GetJob won't find it
						using (DALJob dalJob = new DALJob())
						{
							dalJob.SetDate(zpsActionID, JOB_DATE.DeleteDate);
						}
					}
					catch (Exception ex)
					{
						// Failures are logged and swallowed, so a job that cannot be deleted does
						// not stop the caller.
						Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					}
				} //deleteJob

			} //end class ProcessJobs
		}
	}
}
