/*
 * Base class for server-filled models. FillData passes an AMF array or object to the matching
 * overridable fillData and throws on any other type. Clone makes a shallow member-wise copy.
 */
using System;
using System.Reflection;
using Amf;

[Serializable]
public class BaseData
{
	public virtual void FillData(object data) {
		if(data is Amf3Array) {
			fillData(data as Amf3Array);
		} else if(data is Amf3Object) {
			fillData(data as Amf3Object);
		} else {
			throw new Exception("Wrong data type");
		}
	}
	
	protected virtual void fillData(Amf3Array data) {}
	
	protected virtual void fillData(Amf3Object data) {}
	
	public void setProperty(string name, object property) {
	}
	
	public BaseData Clone() {
		return (BaseData)MemberwiseClone();
	}
	
	protected T valid<T>(T value) {
		if(value == null) {
			return default(T);
		}
		return value;
	}
}
