// Stand-in of the Perception Neuron SDK's NeuronAnimatorInstance: an animator bound to the suit's frames, read from its host program Axis over TCP.
using System;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// While enabled with connectToAxis set, a background thread connects to Axis at NEURON_AXIS_ADDRESS (host:port,
/// default 127.0.0.1:7001) and reads its stream, retrying every second when refused or closed. Any data received
/// counts as a frame (no line format is parsed; nothing is applied to the animator). Update calls OnNoFrameData once
/// when no frame came for a second (or there is no connection) and OnResumeFrameData once when frames come again.
/// </summary>
public class NeuronAnimatorInstance : MonoBehaviour
{
    public Animator boundAnimator;
    public bool connectToAxis;

    private sealed class Link { public volatile bool open = true; public volatile TcpClient client; }

    private Link m_Link;
    private long m_LastFrameTicks;
    private bool? m_HasFrames;

    protected virtual void OnEnable()
    {
        m_HasFrames = null;
        var link = m_Link = new Link();
        new Thread(() => Receive(link)) { IsBackground = true, Name = "Neuron Axis" }.Start();
    }

    protected virtual void OnDisable()
    {
        if (m_Link == null) return;
        m_Link.open = false;
        m_Link.client?.Close();
        m_Link = null;
    }

    private void Receive(Link link)
    {
        string setting = Environment.GetEnvironmentVariable("NEURON_AXIS_ADDRESS");
        string address = string.IsNullOrEmpty(setting) ? "127.0.0.1:7001" : setting;
        int colon = address.LastIndexOf(':');
        string host = address.Substring(0, colon);
        int port = int.Parse(address.Substring(colon + 1));
        var buffer = new byte[4096];
        while (link.open)
        {
            if (connectToAxis)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        link.client = client;
                        client.Connect(host, port);
                        var stream = client.GetStream();
                        while (link.open && stream.Read(buffer, 0, buffer.Length) > 0)
                            Interlocked.Exchange(ref m_LastFrameTicks, Environment.TickCount64);
                    }
                }
                catch (Exception) { } // refused, closed or disposed: retried below while open
            }
            if (link.open) Thread.Sleep(1000);
        }
    }

    private void Update()
    {
        bool frames = m_Link != null && Environment.TickCount64 - Interlocked.Read(ref m_LastFrameTicks) < 1000;
        if (frames == m_HasFrames) return;
        m_HasFrames = frames;
        if (frames) OnResumeFrameData();
        else OnNoFrameData();
    }

    public virtual bool OnNoFrameData() => true;

    public virtual bool OnResumeFrameData() => true;
}
