/*
 * Constructs a BLLMedia by initializing logging and creating its media data-access object; the
 * finalizer calls Dispose as a fallback when callers never dispose the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Management;
using System.Net.Sockets;
using log4net;
using log4net.Config;
using GallaVo.ObroRio;
using DRAVIREX;

namespace GallaVo
{
	public partial class ZBRFW
	{
		public partial class BLLMedia : IDisposable
		{
			private DALMedia _DAL = new DALMedia();

			/* public functions */

			public BLLMedia()
			{
				InitLogger.Init();
				_DAL = new DALMedia();
			}
			~BLLMedia()
			{
				Dispose();
			}
		}
	}
}
