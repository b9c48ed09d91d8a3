/*
 * Builds one parameterized PostgreSQL SELECT for a report from field configs, the chosen output
 * columns and a list of filter expressions. The constructor does all the work: it picks the FROM
 * base, resolves every column through ColumnReference, which appends any join a field needs and
 * records its alias in map, and then writes the WHERE text while adding each value as a parameter
 * to one shared NpgsqlCommand. ToSqlCommand then puts the select list, joins and conditions
 * together and returns that same command.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Npgsql;
using NpgsqlTypes;
using System.Text;

namespace ZalmeTra.App.Models
{
	public class DynamicReportQuery
	{
		/// <summary>
		/// Field config to table alias, filled by ColumnReference, so a second use of the same
		/// config reuses its alias instead of adding another join.
		/// </summary>
		private Dictionary<DynamicReportFieldConfig, string> map = new Dictionary<DynamicReportFieldConfig, string>();
        /// <summary>
        /// Parameters are added during construction; CommandText is set only in ToSqlCommand.
        /// </summary>
        private NpgsqlCommand command = new NpgsqlCommand();
        private bool uniqueRowsOnly = false;
        private List<string> selectColumns = new List<string>();
		private StringBuilder joinText = new StringBuilder();
        private StringBuilder whereText = new StringBuilder();

        public DynamicReportQuery(List<DynamicReportFieldConfig> fieldConfigs, bool uniqueRowsOnly, List<DynamicReportColumn> columns, List<DynamicReportExpression> expressions)
        {
            this.uniqueRowsOnly = uniqueRowsOnly;
			// A Gm_OrganizationalUnits field is not in OnlyUserFields' list, so using one always
			// selects the submission-based FROM below.
			if (this.OnlyUserFields(fieldConfigs, columns, expressions))
            {
                joinText.Append("cfd.Gm_Users u ");
            }
            else
            {
                joinText.Append("cfd.Gm_Submissions s ");
                joinText.Append("JOIN cfd.Gm_Users u ON u.UserId = s.CreatedForUserId ");
                joinText.Append("JOIN cfd.Gm_Forms f ON f.FormId = s.FormId ");
                joinText.Append("JOIN cfd.Gm_Grants g ON g.GrantId = f.GrantId ");

                // This ends with "AND ", so an expression, or the "true" written when there is
                // none, must follow.
                whereText.Append("(s.SubmissionStatus = 2 OR s.SubmissionStatus = 4) AND s.Active = true AND ");
            }

			for (int i = 0; i < columns.Count; i++)
			{
				var column = columns[i];
				// First throws InvalidOperationException when no config matches the column's scope
				// and field name.
				var fieldConfig = fieldConfigs.First(fc => fc.Scope == column.Scope && fc.FieldName == column.FieldName);
				this.selectColumns.Add(this.ColumnReference(fieldConfig));
            }

            // Each expression writes [NOT ][(]condition[)] and then the connector taken from its
            // own BooleanOperator, which links it to the next one. For example, A with OR followed
            // by B gives "A OR B ". Parameter names end in i, so every expression gets its own
            // names.
            for (int i = 0; i < expressions.Count; i++)
            {
                var expression = expressions[i];

                if (expression.Invert)
                {
                    whereText.Append("NOT ");
                }

                if (expression.OpenBracket)
                {
                    whereText.Append("(");
                }

				var fieldConfig = fieldConfigs.First(fc => fc.Scope == expression.Scope && fc.FieldName == expression.FieldName);
				if (fieldConfig.InputType == "text")
				{
					var paramName = string.Format("@stringValue{0}", i);
					whereText.Append(string.Format("{0} ILIKE {1}", this.ColumnReference(fieldConfig), paramName));
					// Wrapping the value in % makes ILIKE a case-insensitive substring match, so
					// "abc" becomes "%abc%".
					command.Parameters.Add(paramName, NpgsqlDbType.Varchar).Value = string.Format("%{0}%", expression.StringValue);
				}
				else if (fieldConfig.InputType == "decimal")
				{
					// A missing bound is replaced, so a blank minimum means 0 and negative values
					// fall outside the range. BETWEEN includes both ends.
					var minDecimal = expression.DecimalMinValue ?? 0;
					var maxDecimal = expression.DecimalMaxValue ?? 1000000000;
					var minParam = string.Format("@decimalMinValue{0}", i);
					var maxParam = string.Format("@decimalMaxValue{0}", i);
					whereText.Append(string.Format("{0} BETWEEN {1} AND {2}", this.ColumnReference(fieldConfig), minParam, maxParam));
					command.Parameters.Add(minParam, NpgsqlDbType.Numeric).Value = minDecimal;
					command.Parameters.Add(maxParam, NpgsqlDbType.Numeric).Value = maxDecimal;
				}
				else if (fieldConfig.InputType == "date")
				{
					// Missing dates default to 1753-01-01 and 9999-12-31, so a one-sided range
					// still works as a BETWEEN.
					var minDate = expression.DateMinValue ?? new DateTime(1753, 1, 1);
					var maxDate = expression.DateMaxValue ?? new DateTime(9999, 12, 31);
					var minParam = string.Format("@dateMinValue{0}", i);
					var maxParam = string.Format("@dateMaxValue{0}", i);
					whereText.Append(string.Format("{0} BETWEEN {1} AND {2}", this.ColumnReference(fieldConfig), minParam, maxParam));
					command.Parameters.Add(minParam, NpgsqlDbType.Timestamp).Value = minDate;
					command.Parameters.Add(maxParam, NpgsqlDbType.Timestamp).Value = maxDate;
				}
				else if (fieldConfig.InputType == "choice")
				{
					var paramName = string.Format("@stringValue{0}", i);
					whereText.Append(string.Format("{0} = {1}", this.ColumnReference(fieldConfig), paramName));
					if (fieldConfig.FieldName == "status")
					{
						// StringValue must be a ReviewStatus member name. Enum.Parse turns it into
						// the integer that is stored, and it throws ArgumentException for an
						// unknown name.
						command.Parameters.Add(paramName, NpgsqlDbType.Integer).Value = (int)Enum.Parse(typeof(ReviewStatus), expression.StringValue);
					}
					else
					{
						// Sent untyped, so PostgreSQL reads it as the column's type: text, or
						// "True"/"False" for a boolean column.
						command.Parameters.Add(paramName, NpgsqlDbType.Unknown).Value = expression.StringValue;	
					}
				}

                if (expression.CloseBracket)
                {
                    whereText.Append(")");
                }

                // The last expression's operator is never written. Any value other than "OR"
                // (ignoring case), including null, becomes AND.
                if (i < expressions.Count - 1)
                {
					var booleanOperator = string.Equals(expression.BooleanOperator, "OR", StringComparison.OrdinalIgnoreCase) ? "OR" : "AND";
					whereText.Append(" " + booleanOperator + " ");
                }
                else
                {
                    whereText.Append(" ");
                }
            }

            // With no filter expression every row is kept.
            if (expressions.Count == 0)
            {
                whereText.Append("true");
            }
        }

        public NpgsqlCommand ToSqlCommand()
        {
            // DISTINCT merges identical rows, for example users repeated once per submission.
            if (this.uniqueRowsOnly)
                command.CommandText = string.Format("SELECT DISTINCT {0} FROM {1} WHERE {2}", string.Join(", ", this.selectColumns.ToArray()), joinText, whereText);
            else
                command.CommandText = string.Format("SELECT {0} FROM {1} WHERE {2}", string.Join(", ", this.selectColumns.ToArray()), joinText, whereText);
            // Every call rewrites CommandText and returns the same command object, parameters
            // included.
            return command;
        }

		/// <summary>
		/// Returns "alias.column" for a field and appends the join its table needs the first time
		/// that config is seen. The aliases s, g and u come from the base FROM. A table not handled
		/// here yields an empty string.
		/// </summary>
		private string ColumnReference(DynamicReportFieldConfig fieldConfig)
		{
			var result = string.Empty;
			if (fieldConfig.TableName == "Gm_Submissions")
			{
				result = string.Format("{0}.{1}", "s", fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_Grants")
			{
				result = string.Format("{0}.{1}", "g", fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_SubmissionValues")
			{
				var alias = string.Empty;
				if (!map.ContainsKey(fieldConfig))
				{
					// The number of submission-value configs already mapped, plus one, so the
					// first field gets o1/sv1 and the second gets o2/sv2. Each field therefore has
					// its own pair of joins.
					var index = map.Where(x => x.Key.TableName == "Gm_SubmissionValues").ToList().Count() + 1;
					var oAlias = string.Format("o{0}", index);
					alias = string.Format("sv{0}", index);
					var objectNameParam = string.Format("@objectName{0}", index);
					// The object is found by the field's name on the submission's own form, and
					// its value for this submission is then joined. Both joins are LEFT, so a
					// missing value gives NULL instead of dropping the row.
					this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_Objects {0} ON {0}.Name = {1} AND {0}.FormId = s.FormId ", oAlias, objectNameParam));
					command.Parameters.Add(objectNameParam, NpgsqlDbType.Varchar).Value = fieldConfig.FieldName;
					this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_SubmissionValues {1} ON {1}.ObjectId = {0}.ObjectId AND {1}.SubmissionId = s.SubmissionId ", oAlias, alias));
					map.Add(fieldConfig, alias);
				}
				alias = map[fieldConfig];
				result = string.Format("{0}.{1}", alias, fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_GrantTypes")
			{
				var alias = string.Empty;
				if (!map.ContainsKey(fieldConfig))
				{
					alias = "gt";
					this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_GrantTypes {0} ON {0}.GrantTypeId = g.GrantTypeId ", alias));
					map.Add(fieldConfig, alias);
				}
				alias = map[fieldConfig];
				// The grant type's Name is returned whatever ColumnName says.
				result = string.Format("{0}.Name", alias);
			}
			else if (fieldConfig.TableName == "Gm_Users")
			{
				result = string.Format("{0}.{1}", "u", fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_Departments")
			{
				var alias = "dept";
				if (!map.ContainsKey(fieldConfig))
				{
					// Department fields share the alias "dept", so only the first config from this
					// table adds the join and later ones reuse it. Organizational units are joined
					// under separate aliases for department, grant unit (ou) and division (div).
					if (map.Where(x => x.Key.TableName == "Gm_Departments").Count() == 0)
					{
						this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_OrganizationalUnits {0} ON {0}.OrganizationalUnitId = u.DepartmentId ", alias));
					}
					map.Add(fieldConfig, alias);
				}
				result = string.Format("{0}.{1}", alias, fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_OrganizationalUnits")
			{
				var alias = "ou";
				if (!map.ContainsKey(fieldConfig))
				{
					if (map.Where(x => x.Key.TableName == "Gm_OrganizationalUnits").Count() == 0)
					{
						this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_OrganizationalUnits {0} ON {0}.OrganizationalUnitId = u.GrantOrganizationalUnitId ", alias));
					}
					map.Add(fieldConfig, alias);
				}
				result = string.Format("{0}.{1}", alias, fieldConfig.ColumnName);
			}
			else if (fieldConfig.TableName == "Gm_Divisions")
			{
				var alias = "div";
				if (!map.ContainsKey(fieldConfig))
				{
					if (map.Where(x => x.Key.TableName == "Gm_Divisions").Count() == 0)
					{
						this.joinText.Append(string.Format("LEFT JOIN cfd.Gm_OrganizationalUnits {0} ON {0}.OrganizationalUnitId = u.DivisionId ", alias));
					}
					map.Add(fieldConfig, alias);
				}
				result = string.Format("{0}.{1}", alias, fieldConfig.ColumnName);
			}
            else if (fieldConfig.TableName == "Gm_ThematicCenters")
            {
                var alias = "tc";
                if (!map.ContainsKey(fieldConfig))
                {
                    if (map.Where(x => x.Key.TableName == "Gm_ThematicCenters").Count() == 0)
                    {
                        // LIMIT 1 keeps one thematic center per user, so a user with several centers
                        // still yields one row.
                        this.joinText.Append(string.Format("LEFT JOIN LATERAL (SELECT tou.* FROM Gm_UserThematicCenters utc LEFT JOIN cfd.Gm_OrganizationalUnits tou ON tou.OrganizationalUnitId = utc.ThematicCenterId WHERE utc.UserId = u.UserId LIMIT 1) {0} ON true ", alias));
                    }
                    map.Add(fieldConfig, alias);
                }
                result = string.Format("{0}.{1}", alias, fieldConfig.ColumnName);
            }
			return result;
		}

		/// <summary>
		/// True when every column and expression maps to Gm_Users, Gm_Departments, Gm_Divisions or
		/// Gm_ThematicCenters, which are reachable from u alone. Empty lists give true. An
		/// unmatched field throws, as First does in the constructor.
		/// </summary>
		private bool OnlyUserFields(List<DynamicReportFieldConfig> fieldConfigs, List<DynamicReportColumn> columns, List<DynamicReportExpression> expressions)
        {
            foreach (var column in columns)
            {
				var fieldConfig = fieldConfigs.First(fc => fc.Scope == column.Scope && fc.FieldName == column.FieldName);
				if (fieldConfig.TableName != "Gm_Users" && fieldConfig.TableName != "Gm_Departments" && fieldConfig.TableName != "Gm_Divisions" && fieldConfig.TableName != "Gm_ThematicCenters")
                {
                    return false;
                }
            }

            foreach (var expression in expressions)
            {
				var fieldConfig = fieldConfigs.First(fc => fc.Scope == expression.Scope && fc.FieldName == expression.FieldName);
                if (fieldConfig.TableName != "Gm_Users" && fieldConfig.TableName != "Gm_Departments" && fieldConfig.TableName != "Gm_Divisions" && fieldConfig.TableName != "Gm_ThematicCenters")
                {
                    return false;
                }
            }

            return true;
        }
	}
}
