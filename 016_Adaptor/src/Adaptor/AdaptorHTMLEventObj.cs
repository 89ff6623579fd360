/*
 * Holds the state of one HTML event as plain auto-properties that implement IHTMLEventObj, with no
 * logic of its own. Any caller can set keyCode, Button, Qualifier, the modifier flags, the client
 * and screen coordinates, ReturnValue and CancelBubble. Only code in this assembly can set
 * SrcElement and EventType. Only this class or a subclass can set FromElement, ToElement, Reason,
 * X, Y, OffsetX, OffsetY and SrcFilter, so outside code that needs to fill those must derive from
 * it.
 */
using System;
using quavitra;

namespace Adaptor
{
    public class AdaptorHTMLEventObj : IHTMLEventObj
    {
        #region IHTMLEventObj Members


        public object ReturnValue
        {
            get;
            set;
        }

        public bool CancelBubble { 
            get;
			set;
        }
        #endregion

        #region IHTMLEventObj Members
        public IHTMLElement FromElement { get; protected set; }
        public IHTMLElement ToElement { get; protected set; }
		public IHTMLElement SrcElement { get; internal set; }

		public int keyCode { get; set; }

        public int Button { get; set; }

		public string EventType { get; internal set; }
        public string Qualifier { get; set; }

        #endregion

        public bool AltKey
        {
            get;
			set;
        }

        public bool CtrlKey
        {
            get;
			set;
        }

        public bool ShiftKey
        {
            get;
			set;
        }

        public int Reason
        {
            get;
			protected set; 
        }

        public int X
        {
            get; protected set;
        }

        public int Y
        {
            get;
            protected set;
        }

        public int ClientX
        {
            get;
			set;
        }

        public int ClientY
        {
            get;
			set;
        }

        public int OffsetX
        {
            get;
            protected set;
        }

        public int OffsetY
        {
            get;
            protected set;
        }

        public int ScreenX
        {
            get;
			set;
        }

        public int ScreenY
        {
            get;
			set;
        }

        public Object SrcFilter { get; protected set; }
    }
}
