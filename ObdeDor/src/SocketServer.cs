using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ObdeDor
{
    internal class SocketServer
    {
        private Socket socketWatch;
        public delegate void T3input(object t3msg);

        public event T3input T3msginput;

        public void t3msgChange(object t3msg)
        {
            if (this.T3msginput != null)
            {
                this.T3msginput(t3msg);
            }
        }

        public void Start()
        {
            this.socketWatch = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint iPEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 5421);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(iPEndPoint);
            socket.Listen(20);
            socket.BeginAccept(new AsyncCallback(this.AcceptCallBack), socket);
        }

        private void AcceptCallBack(IAsyncResult ar)
        {
            Socket socket = ar.AsyncState as Socket;
            Socket client = socket.EndAccept(ar);
            byte[] buffer = new byte[1048576];//缓存区大小

            int length = client.Receive(buffer);
            string message = Encoding.UTF8.GetString(buffer, 0, length);
            if (!string.IsNullOrEmpty(message))
            {
                // A message that is not JSON or lacks a key is dropped; the server goes on listening.
                try
                {
                    this.Json_msg(message);
                }
                catch (Exception)
                {
                }
            }
            Thread.Sleep(2);
            socket.BeginAccept(new AsyncCallback(this.AcceptCallBack), socket);
        }

        private Dictionary<string, string> t3msg = new Dictionary<string, string>();

        public Dictionary<string, string> T3msg
        {
            get
            {
                return this.t3msg;
            }
            set
            {
                this.t3msg = value;
            }
        }

        public void Json_msg(string msg)
        {
            T3msg.Clear();
            if (msg == "")
            {
                return;
            }
            JObject obj = JObject.Parse(msg);
            string msgsource = obj["msgsource"].ToString();
            if (msgsource == "T3msg")
            {
                rallatixMain.product = "T3";
                if (msg.Contains("expand1"))
                {
                    this.T3msg.Clear();
                    this.T3msg.Add("cAcc_Id", obj["cAcc_Id"].ToString());
                    this.T3msg.Add("iYear", obj["iYear"].ToString());
                    this.T3msg.Add("cUser_Id", obj["cUser_Id"].ToString());
                    this.T3msg.Add("cSub_id", obj["cSub_id"].ToString());
                    this.T3msg.Add("cAuth", obj["cAuth"].ToString());
                    this.T3msg.Add("cSource", obj["cSource"].ToString());
                    this.T3msg.Add("cTime", obj["cTime"].ToString());
                    this.T3msg.Add("code", obj["code"].ToString());
                    this.T3msg.Add("expand1", obj["expand1"].ToString());
                    this.T3msg.Add("expand2", obj["expand2"].ToString());
                    this.T3msg.Add("expand3", obj["expand3"].ToString());
                    this.t3msgChange(this.t3msg);
                }
                else
                {
                    this.T3msg.Clear();
                    this.T3msg.Add("cAcc_Id", obj["cAcc_Id"].ToString());
                    this.T3msg.Add("iYear", obj["iYear"].ToString());
                    this.T3msg.Add("cUser_Id", obj["cUser_Id"].ToString());
                    this.T3msg.Add("cSub_id", obj["cSub_id"].ToString());
                    this.T3msg.Add("cAuth", obj["cAuth"].ToString());
                    this.T3msg.Add("cSource", obj["cSource"].ToString());
                    this.T3msg.Add("cTime", obj["cTime"].ToString());
                    this.t3msgChange(this.t3msg);
                }
            }
            else
            {
                if (msgsource == "T6msg")
                {
                    rallatixMain.product = "T6";
                    if (msg.Contains("expand1"))
                    {
                        this.T3msg.Clear();
                        this.T3msg.Add("cAcc_Id", obj["cAcc_Id"].ToString());
                        this.T3msg.Add("iYear", obj["iYear"].ToString());
                        this.T3msg.Add("cUser_Id", obj["cUser_Id"].ToString());
                        this.T3msg.Add("cSub_id", obj["cSub_id"].ToString());
                        this.T3msg.Add("cAuth", obj["cAuth"].ToString());
                        this.T3msg.Add("cSource", obj["cSource"].ToString());
                        this.T3msg.Add("cTime", obj["cTime"].ToString());
                        this.T3msg.Add("code", obj["code"].ToString());
                        this.T3msg.Add("expand1", obj["expand1"].ToString());
                        this.T3msg.Add("expand2", obj["expand2"].ToString());
                        rallatixMain.T6SQLLike = obj["expand2"].ToString();
                        this.T3msg.Add("expand3", obj["expand3"].ToString());
                        this.t3msgChange(this.t3msg);
                    }
                    else
                    {
                        this.T3msg.Clear();
                        this.T3msg.Add("cAcc_Id", obj["cAcc_Id"].ToString());
                        this.T3msg.Add("iYear", obj["iYear"].ToString());
                        this.T3msg.Add("cUser_Id", obj["cUser_Id"].ToString());
                        this.T3msg.Add("cSub_id", obj["cSub_id"].ToString());
                        this.T3msg.Add("cAuth", obj["cAuth"].ToString());
                        this.T3msg.Add("cSource", obj["cSource"].ToString());
                        this.T3msg.Add("cTime", obj["cTime"].ToString());
                        this.t3msgChange(this.t3msg);
                    }
                }
            }
        }
    }
}
