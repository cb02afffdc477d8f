/*
 * Carries a single user number and converts it to and from a binary stream, optionally preceded by
 * a message identifier. GetLength, Save and Load all test bSubMessageFlag the same way, so the
 * identifier is counted, written and expected together. Set the flag identically on both ends
 * before calling Save or Load.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_MainPlayStartToS
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_MainPlayStartToS : XDR.IMessage {
	public const int nMsgID = 204321434;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public long userNo;

	public XXP_LINEPANGPANG_V2_MainPlayStartToS() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_MainPlayStartToS";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetLongLength(userNo);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveLong(stream, userNo);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			// A stream holding any other message type fails here with an XDRException naming this
			// class, before userNo is read.
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_MainPlayStartToS.Load() - Invalid message identifier");
		}
		userNo = Serializer.LoadLong(stream);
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
