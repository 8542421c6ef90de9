/*
 * An IDbDataParameter that keeps a parameter's name, value and type settings in fields. It has no
 * behaviour beyond its defaults and the null handling of Value. New instances are input parameters
 * of DbType.String with Size 50, zero precision and scale, and DataRowVersion.Default. The
 * two-argument constructor applies these defaults first, then sets the name and value.
 */
using System;
using System.Data;

namespace Common.DBHelper
{
    public class DataParameter : IDbDataParameter
    {
        byte precision;
        byte scale;
        int size;
        string sourceColumn;
        string parameterName;
        object oValue;
        DbType dbType;
        ParameterDirection direction;
        DataRowVersion sourceVersion;
        bool isNullable;

        public DataParameter()
        {
            direction = ParameterDirection.Input;
            sourceVersion = DataRowVersion.Default;
            dbType = DbType.String;
            size = 50;
            scale = 0;
            precision = 0;
        }

        public DataParameter(String paraName, object value)
            : this()
        {
            parameterName = paraName;
            oValue = value;
        }

        public Byte Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        public Byte Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Int32 Size
        {
            get { return size; }
            set { size = value; }
        }

        public ParameterDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public DbType DbType
        {
            get { return dbType; }
            set { dbType = value; }
        }


        public Object Value
        {
            get
            {
                // Reading never yields null: a null or unset value comes back as DBNull.Value, the
                // ADO.NET marker for SQL NULL. The setter stores null as given.
                if (oValue == null) return DBNull.Value;
                else return oValue;
            }
            set { oValue = value; }
        }

        public Boolean IsNullable
        {
            get { return isNullable; }
            set { isNullable = value; }
        }

        public DataRowVersion SourceVersion
        {
            get { return sourceVersion; }
            set { sourceVersion = value; }
        }

        public String ParameterName
        {
            get { return parameterName; }
            set { parameterName = value; }
        }

        public String SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value; }
        }

    }
}
