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

        public void Star()
        {
            this.socketWatch = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            System.Net.IPEndPoint iPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), 5421);
            System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            socket.Bind(iPEndPoint);
            socket.Listen(20);
            socket.BeginAccept(new AsyncCallback(this.AcceptCallBack), socket);
        }

        private void AcceptCallBack(IAsyncResult ar)
        {
            System.Net.Sockets.Socket socket = ar.AsyncState as System.Net.Sockets.Socket;
            System.Net.Sockets.Socket socket2 = socket.EndAccept(ar);
            byte[] array = new byte[1048576];//缓存区大小

            int num = socket2.Receive(array);
            string @string = System.Text.Encoding.UTF8.GetString(array, 0, num);
            if (!string.IsNullOrEmpty(@string))
            {
                // A message that is not JSON or lacks a key is dropped; the server goes on listening.
                try
                {
                    this.Json_msg(@string);
                }
                catch (Exception)
                {
                }
            }
            System.Threading.Thread.Sleep(2);
            socket.BeginAccept(new AsyncCallback(this.AcceptCallBack), socket);
        }

        private Dictionary<string, string> t3msg = new Dictionary<string, string>();

        public System.Collections.Generic.Dictionary<string, string> T3msg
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
            Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.Linq.JObject.Parse(msg);
            string text = obj["msgsource"].ToString();
            if (text == "T3msg")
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
                if (text == "T6msg")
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
