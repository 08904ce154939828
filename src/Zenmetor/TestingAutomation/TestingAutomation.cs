using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Zenmetor.TestingAutomation {

	public interface ITestingAutomationSession {
	    void Log(string str);
	    void Finish(int errorCode);
	};

	/// <summary>
	/// A singleton component that starts a testing session only when an instruction is available,
	/// then sends heartbeats while the session lives.
	/// </summary>
	public class TestingAutomation : MonoBehaviour {
		public static string defaultInstruction = null;
		public static List<string> defaultSubInstructions = null;

		private const uint HEARTBEAT_TIMEOUT_SECONDS = 5;
		
		private static TestingAutomation _instance;
		public static TestingAutomation instance {
			get {
				if (_instance == null)
				{
					// if the GameObject containing TestingAutomation does not exist yet, create it first
                    _instance = (TestingAutomation) FindObjectOfType(typeof(TestingAutomation));
					if (_instance == null) 
                    {
                        GameObject ObjManager = new GameObject();
                        _instance = ObjManager.AddComponent<TestingAutomation>();
                        ObjManager.name = "TestingAutomation"; 
                    }
				}
				return _instance;
			}
		}

        private TestingAutomationSession _testSession;

        public ITestingAutomationSession GetTestingAutomationSession {
            get {
                if (_testSession == null)
                {
                    // Try initializaing - if stadalone app is not started, it will fail and we destroy the game object
                    _testSession = new TestingAutomationSession(defaultInstruction, defaultSubInstructions);
                    // A null instruction means the app is not under automation. The object then
                    // destroys itself and the getter returns null, so callers must check the
                    // result.
                    if (_testSession.Instruction == null)
                    {
                        _testSession = null;
                        Destroy(gameObject);
                    }
                    else
                    {
                        // Kept across scene loads so heartbeats continue for the whole run.
                        DontDestroyOnLoad(gameObject);
                        _testSession.Log("TestingAutomation initialization success.");
                        StartCoroutine(Heartbeat());
                    }
                }
                return _testSession;
            }
        }

        private IEnumerator Heartbeat() {
            while(true)
            {
                _testSession.Heartbeat();
                // Waits on realtimeSinceStartup instead of scaled time, so the 5 s interval holds
                // even when Time.timeScale is 0.
                yield return WaitForRealSeconds(HEARTBEAT_TIMEOUT_SECONDS);
            }
        }
 
        private IEnumerator WaitForRealSecondsRoutine(float seconds)
        {
            float timeStart = Time.realtimeSinceStartup;
            while (seconds > Time.realtimeSinceStartup - timeStart)
            {
                yield return null;
            }
        }
        
        private Coroutine WaitForRealSeconds(float seconds)
        {
            return StartCoroutine(WaitForRealSecondsRoutine(seconds));
        }
  
	}

	public class TestingAutomationSession : ITestingAutomationSession{
		// support multi-instruction testing
        private string _instruction;
		private List<string> _subInstructions;

        public string Instruction {
            get { return _instruction; }
        }

        public List<string> SubInstructions {
            get { return _subInstructions; }
        }

        public TestingAutomationSession(string instruction, List<string> subInstruction) {
		    // If instruction.xml exists in the temporary cache path, its contents replace the
		    // defaults passed in.
		    string instructionPath = Path.Combine(Application.temporaryCachePath, "instruction.xml");
	        if (File.Exists(instructionPath)) {
				// In multi-instruction testing mode, the instruction is serialized into XML and is deserialized here.
			    XmlDocument doc = new XmlDocument();
			    // A null resolver stops loading from fetching external DTDs or entities.
			    doc.XmlResolver = null;
				doc.Load(instructionPath);
				XmlElement root = doc.DocumentElement;
				// Only the first instruction element under the root is read. It must carry a value
				// attribute, and each subinstruction must carry one too.
				XmlNode node = root.SelectNodes("instruction")[0];
	            _instruction = node.Attributes["value"].Value;
				XmlNodeList subinstructions = node.SelectNodes("subinstruction");
				_subInstructions = new List<string>();
				foreach (XmlNode subinstruction in subinstructions)
				{
	                _subInstructions.Add(subinstruction.Attributes["value"].Value);
				}
				// An empty list is reported as null, so callers should test SubInstructions for
				// null rather than Count.
				if (_subInstructions.Count == 0)
				{
	                _subInstructions = null;
				}
	        }
	        else
	        {
	            // No standalone app started -  not in testing
	            // null value os the instruction indicates the not in automation mode; return will indicate the failure
                _instruction = instruction;
				_subInstructions = subInstruction;
	        }
		}

        /// <summary>
        /// Every message is followed by a bare "$$$" line that marks where it ends.
        /// </summary>
        public void Log(string str) {
            Console.WriteLine(str);
            Console.WriteLine("$$$"); // for automated testing to know when a log is complete
        }
        
        /// <summary>
        /// Heartbeat and finish messages carry a "$$$: " prefix, which sets them apart from Log
        /// output.
        /// </summary>
        private void ServiceLog(string str) {
            Console.WriteLine("$$$: " + str); // for automated testing to know when a log is complete
            Console.WriteLine("$$$"); // for automated testing to know when a log is complete
        }

        public void Heartbeat() {
            ServiceLog("Heartbeat");
        }

        /// <summary>
        /// This only reports the code. It does not stop the heartbeat coroutine.
        /// </summary>
        public void Finish(int errorCode) {
            ServiceLog("Finish. ErrorCode: " + errorCode);
        }
	}
}
