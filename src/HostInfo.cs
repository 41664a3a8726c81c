using UnityEngine;

[System.Serializable]
public class HostInfo{
	public HostData host; //The host data. This is, obviously, the most important aspect of this class.
	public string ipAddress = "0.0.0.0"; //What is the host' ip, decoded from host variable. 
	public int port = 10000; //Port... yknow...
	public bool favorite = false; //Is this server favorited by the user? (only works on Steam games.)
	public bool hasPassword = false; //Does this server have a password?
	public bool dedicated = false; //Is the server dedicated?
	public int ping = 9999; //What is the current ping?
	public string players = "0/0"; //How many players? Connected players, then the player limit.
	public string hostName = "???"; //Whats the hosted game's name? (stupid question, since you DID create that name, sorta.)
	public string currentMap = "???"; //What was is the current loaded map?
	public string version = "???"; //What version of Aerofoam is this server using...?
	public string hostString = string.Empty; //The GUI-ready string that'll be displayed on the host listing in the server browser. 
	
	//This is just a simple method to finish the host creation process. It saves the host, then decodes some junk from its properties to save to the local variables of this class.
	public virtual void ParseHostInfo(HostData thisHost){
		host = thisHost;
		// The comment field is expected to be "version;dedicated;map". Fewer than three fields, or
		// a non-boolean second field, throws.
		string[] hostComments = host.comment.Split(";"[0]);
		// Only the first advertised IP is used.
		ipAddress = host.ip[0];
		port = host.port;
		hasPassword = host.passwordProtected;
		dedicated = bool.Parse(hostComments[1]);
		players = host.connectedPlayers + "/" + host.playerLimit;
		hostName = host.gameName;
		currentMap = hostComments[2];
		version = hostComments[0];
	}
	
	//Builds the current host string. This is usually called AFTER the ping thread resumes running, so the ping of the server can be clamped and sorted. 
	public virtual void SetHostString(){
		string myPingColor = "ff0000ff";
		// Clamped to 0 to 9999. Under 200 shows green, under 300 yellow, and anything else red.
		ping = Mathf.Clamp(ping, 0, 9999);
		if(ping < 200) myPingColor = "00ff00ff";
		else if(ping < 300) myPingColor = "ffff00ff";
		
		//Are we some sort of speshul server.
		string passwordColor = "00";
		string dedicatedColor = "00";
		if(hasPassword) passwordColor = "ff";
		if(dedicated) dedicatedColor = "ff";
		//Now build the string. 
		string hostStringPassword = "<color=#ffffff" + passwordColor + ">" + Global.StringPad("•", 20) + "</color>";
		string hostStringDed = "<color=#ffffff" + dedicatedColor + ">" + Global.StringPad("•", 20) + "</color>";
		// The numbers passed to StringPad set each column's width, so changing one shifts every
		// column after it.
		string hostStringPing = "<color=#" + myPingColor + ">" + Global.StringPad(ping.ToString(), 60) + "</color>";
		string hostStringPlayers = Global.StringPad(players, 80);
		string hostStringName = "<i>" + Global.StringPad(hostName, 400) + "</i>";
		string hostStringMap = Global.StringPad(currentMap, 400);
		string hostStringVersion = Global.StringPad(version, 80);
	
		hostString = hostStringPassword + hostStringDed + hostStringPing + hostStringPlayers + hostStringName + hostStringMap + hostStringVersion;
	}
}
