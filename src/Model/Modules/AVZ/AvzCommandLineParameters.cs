/*
 * Holds optional settings for an AVZ run and turns them into one command-line string. Each public
 * property is one switch. GetArgumentsLine walks the properties by reflection, skips unset ones,
 * and writes each as Name="value". The property name is used as the switch name, so renaming a
 * property renames the switch.
 */
using System;
using System.Reflection;
using System.Text;

namespace SyviTec.Model.Modules.AVZ
{
	public class AvzCommandLineParameters
	{
		/// <summary>
		/// Placeholder 0 is the property name and 1 is the value, e.g. Priority="-1".
		/// </summary>
		private const string ParameterFormat = "{0}=\"{1}\"";
		private int? _priority;

		public string Script { get; set; }
		
		public AvzHiddenMode? HiddenMode { get; set; }

		public string Lang { get; set; }

		public AvzYN? NewDsk { get; set; }

		public AvzYN? Unpack_Archives { get; set; }
		
		/// <summary>
		/// Accepts only null, -1, 0 or 1, and any other value throws, so an out-of-range priority
		/// never reaches the argument line.
		/// </summary>
		public int? Priority
		{
			get { return _priority; }
			set
			{
				if (value == null)
					_priority = null;
				else if (-1 <= value && value <= 1)
					_priority = value;
				else throw new Exception("Priority value may be -1,0 and 1 only or null.");
			}
		}
		public int? SleepScanTime { get; set; }

		public AvzYN? ScanAVZFolders	{ get; set; }
		public AvzYN? NQ { get; set; }
		public AvzYN? QrOnlyEXE	{ get; set; }
		public AvzYN? WebServerMode	{ get; set; }
		public AvzYN? AG { get; set; }
		public AvzYN? AM { get; set; }
		public AvzYN? MiniLog { get; set; }
		public AvzYN? ExtUpdates { get; set; }
		public string SpoolLog { get; set; }
		public string QuarantineBaseFolder { get; set; }
		public string TempFolder { get; set; }
		public AvzYN? AutoFixSysProblems { get; set; }

		/// <summary>
		/// Each set property adds a Name="value" token followed by a space. AvzYN values print as
		/// their names Y or N, while hidden mode and integers print as numbers, so HiddenMode =
		/// Hidden gives HiddenMode="3". Tokens follow the order in which reflection returns the
		/// properties.
		/// </summary>
		public string GetArgumentsLine()
		{
			var result = new StringBuilder(string.Empty);

			PropertyInfo[] properties = GetType().GetProperties();

			foreach (PropertyInfo property in properties)
			{
				// if property is not initialized - skip
				if (property.GetValue(this, null) == null)
				{
					continue;
				}

				if (property.PropertyType == typeof (AvzYN?))
				{
					result.AppendFormat(ParameterFormat, property.Name, property.GetValue(this, null));
				}

				if (property.PropertyType == typeof (AvzHiddenMode?))
				{
					result.AppendFormat(ParameterFormat, property.Name, Convert.ToInt32(property.GetValue(this, null)));
				}

				if (property.PropertyType == typeof (int?))
				{
					result.AppendFormat(ParameterFormat, property.Name, Convert.ToInt32(property.GetValue(this, null)));
				}

				if (property.PropertyType == typeof (string))
				{
					// A string set to empty passes the null check above but adds no token, only
					// the trailing space.
					if (!string.IsNullOrEmpty((string) property.GetValue(this, null)))
					{
						result.AppendFormat(ParameterFormat, property.Name, property.GetValue(this, null));
					}
				}
				result.Append(" ");
			}

			return result.ToString();
		}

		#region TypeDelarations
		/// <summary>
		/// Only these numeric values reach the command line, through Convert.ToInt32 in
		/// GetArgumentsLine.
		/// </summary>
		public enum AvzHiddenMode
		{
			Standard				= 0,
			HiddenWithActiveTrayIcon= 1,
			HiddenWithPassiveTrayIcon=2,
			Hidden					= 3
		}

		public enum AvzYN
		{
			Y,N
		}
		#endregion
	}
}
