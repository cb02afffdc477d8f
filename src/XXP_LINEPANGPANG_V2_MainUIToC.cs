/*
 * Wraps one XXP_LINEPANGPANG_MyInfo object and converts it to and from a binary stream, optionally
 * after a message identifier. The nested object's sizing, writing and reading are all passed to
 * Serializer. Its layout therefore comes from that class, and this class adds only the identifier.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_MainUIToC
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_MainUIToC : XDR.IMessage {
	public const int nMsgID = 169283930;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public XXP_LINEPANGPANG_MyInfo myInfo = new XXP_LINEPANGPANG_MyInfo();

	public XXP_LINEPANGPANG_V2_MainUIToC() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_MainUIToC";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetMessageLength(myInfo);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveMessage(stream, myInfo);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_MainUIToC.Load() - Invalid message identifier");
		}
		// Load passes the existing myInfo object to Serializer instead of assigning a new one, so
		// the field refers to the same object after loading.
		Serializer.LoadMessage(stream, myInfo);
	}

    public override void SetSubMessageFlag(bool bSubMessageFlag)
    {
        this.bSubMessageFlag = bSubMessageFlag;
    }

    public override bool GetSubMessageFlag()
    {
        return bSubMessageFlag;
    }
}
