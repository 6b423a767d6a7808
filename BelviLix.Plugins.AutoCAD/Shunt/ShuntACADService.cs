/*
 * Builds, updates and reads shunt units in the drawing through MagiCOM calls. A shunt is first
 * registered as a project device through a temporary QPD database. Its part is then created and
 * the whole shunt model is stored as XML in an xrecord on that part, and ShuntSelection reads it
 * back when the user picks the part. The interactive methods ask the user to pick supply and
 * return pipes, read their pressure, flow and system attributes, and turn them into primary or
 * secondary circuit data. Insert, replace and mirror all create the part through CreateShunt. Most
 * failures are thrown inside a try block and end as a message box with a false or null result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Utilities.XMLSerialization;
using BelviLix.Plugins.Application.Shunt;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// Drawing-side ShuntService. Every MagiCOM call goes through the one utilities instance taken
    /// in the constructor, and the shunt model itself travels as XML in an xrecord keyed by
    /// XRecAppName and XRecAppKey.
    /// </summary>
    public class ShuntACADService : ShuntService
    {
        /// <summary>
        /// Set once from the constructor argument. It is used as the xrecord application name and
        /// also prefixes the secondary circuit pick prompts.
        /// </summary>
        public string XRecAppName { get; private set; }
        /// <summary>
        /// Key of the xrecord entry under XRecAppName. The shunt XML is written and read under this
        /// one key.
        /// </summary>
        const string XRecAppKey = "shuntAsXML";
        /// <summary>
        /// Shared MagiCOM helper. It is taken from GetMagiComUtilsInstance in the constructor and
        /// used by every method that reads or writes part attributes.
        /// </summary>
        MagiComUtils magiComUtils;
        /// <summary>
        /// Replaced with a new QPDManager on each CreateTempDatabase call. DeleteTempDatabase uses
        /// whichever instance was created last, so it must run after CreateTempDatabase.
        /// </summary>
        QPDManager qpdManager;

        /// <summary>
        /// Codes that GetShuntPPDialogAttributeList joins with spaces into the attribute list
        /// handed to the MagiCOM create calls.
        /// </summary>
        private class ShuntBehaviorCodes
        {
            //Don't fiddle with these, these are hardcoded to the parts catalog !
            public const string ShuntNotUserEditableInPP = "125001";
            public const string ShuntValveConfTypeDisabledInPP = "125002";
            public const string ShuntValveKVValuesDisabledInPP = "125003";
            public const string ShuntMinDriveDPDisabledInPP = "125004";
            public const string ShuntSizingFlowDisabledInPP = "125005";
            public const string ShuntTempDiffDisabledinPP = "125006";
        }

        /// <summary>
        /// Stores the plugin name for xrecords and prompts and binds the MagiCOM helper. No drawing
        /// or project access happens here.
        /// </summary>
        public ShuntACADService(string pluginName_)
        {
            XRecAppName = pluginName_;
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// Registers the shunt in the project, creates its part at the UCS origin, stores its XML,
        /// and then lets the user drag it into place. Any exception, including those thrown by the
        /// nested helpers, is caught here and ends as a message box and false.
        /// </summary>
        public override bool InsertShunt(Models.Shunt.Shunt shunt_)
        {
            try
            {
                // Runs before the part is created, because the create calls refer to the device
                // registered by product ID and user code.
                AddShuntToBelviLixProject(shunt_);

                // The origin and the X and Z unit axes of the current UCS are mapped to world
                // coordinates. The new part is therefore created at the UCS origin, facing the UCS
                // X axis, with the UCS Z axis as its normal.
                Point3D point = ACADUtils.TransformByUCS(new Point3D(0, 0, 0));
                Vector3D direction = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                Vector3D normal = ACADUtils.TransformByUCS(new Vector3D(0, 0, 1));

                int version = magiComUtils.GetVersion();
                string insertedShuntAcadHandle = CreateShunt(shunt_, version, point, direction, normal);
                // A handle that is not real means creation failed. The bare throw below routes
                // that case to the same message as any other error.
                if (AcadHandlesList.IsRealAcadHandle(insertedShuntAcadHandle))
                {
                    // The XML is written before the jig, so it is already stored if the jig fails
                    // and the part is erased.
                    SetShuntXMLDataToXRec(insertedShuntAcadHandle, shunt_);

                    MakeShuntObjectMovable(insertedShuntAcadHandle);
                    return true;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot insert shunt unit to BelviLix project.", "Shunt insert operation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        /// <summary>
        /// Picks the behaviour codes by MagiCOM version. For example, version 20172300 or later
        /// gives "125002 125003 125005 125006", and any lower version gives just "125001".
        /// </summary>
        private string GetShuntPPDialogAttributeList()
        {
            int version = magiComUtils.GetVersion();
            List<string> shuntPPDialogAttributeList = new List<string>();

            if (version >= 20172300)
            {
                shuntPPDialogAttributeList.Add(ShuntBehaviorCodes.ShuntValveConfTypeDisabledInPP);
                shuntPPDialogAttributeList.Add(ShuntBehaviorCodes.ShuntValveKVValuesDisabledInPP);
                shuntPPDialogAttributeList.Add(ShuntBehaviorCodes.ShuntSizingFlowDisabledInPP);
                shuntPPDialogAttributeList.Add(ShuntBehaviorCodes.ShuntTempDiffDisabledinPP);
            }
            else
            {
                shuntPPDialogAttributeList.Add(ShuntBehaviorCodes.ShuntNotUserEditableInPP);
            }

            return string.Join(" ", shuntPPDialogAttributeList.ToArray());
        }

        /// <summary>
        /// Lets the user move the new shunt together with its package parts. If the move does not
        /// end in SUCCESS, the whole package is erased.
        /// </summary>
        private void MakeShuntObjectMovable(string acadHandle)
        {
            // The package list is extended with the shunt's own handle, so the jig and the erase
            // cover the shunt itself as well as its package parts.
            AcadHandlesList pakkaus = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(acadHandle);
            pakkaus.Add(acadHandle);

            Point3D origoSaved = magiComUtils.GetPartAttribute<Point3D>(acadHandle, "/part/position/wcs");
            // Point3D is a value type, so setting Z changes only this local copy that is passed to
            // the jig. The part's stored position is not changed.
            origoSaved.Z = -1000;
            JigglerUtils.JigglingResult jiggleResult = JigglerUtils.Jigg(pakkaus, origoSaved);

#pragma warning disable 612
            if (jiggleResult != JigglerUtils.JigglingResult.SUCCESS)
            {
                magiComUtils.ErasePart(pakkaus); // Only erase the install if placing did not succeed
            }
#pragma warning restore 612
        }

        /// <summary>
        /// Builds primary circuit data from the system whose ID equals systemIds[0], formatting its
        /// two temperatures with the invariant culture. An empty systemIds list, or an ID not found
        /// in systems1, makes the code throw, and the catch returns null.
        /// </summary>
        public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds)
        {
            try
            {
                BelviLixProjectSystem system = systems1.Find(found => found.ID == systemIds[0]);
                CultureInfo provider = CultureInfo.InvariantCulture;
                return new PrimaryCircuit()
                {
                    SystemId1 = system.ID,
                    TempSupply = system.Temp1.ToString(provider),
                    TempReturn = system.Temp2.ToString(provider)
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for a secondary supply pipe and then a secondary return pipe. It returns their
        /// system, temperatures, return flow and pressure difference, or null on cancel or any
        /// rejected pick. Each prompt is repeated only when the selection call itself reports
        /// neither success nor cancel.
        /// </summary>
        public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            string message = string.Empty;
            const string title = "Secondary circuit pipe selection";
            const MessageBoxButton button = MessageBoxButton.OK;
            const MessageBoxImage icon = MessageBoxImage.Error;

            SecondaryCircuit output = new SecondaryCircuit();
            // The entries are filled in order. The return branch reads pipesList[0], so the supply
            // entry must come first.
            List<PipeSelectionData> pipesList = new List<PipeSelectionData>
            {
                new PipeSelectionData(XRecAppName + " - Select the SUPPLY pipe in the secondary circuit to be connected to the shunt unit"),
                new PipeSelectionData(XRecAppName + " - Select the RETURN pipe in the secondary circuit to be connected to the shunt unit")
            };

            foreach (PipeSelectionData selectionData in pipesList)
            {
                // Controls the re-prompt for the current entry. Any SUCCESS result clears it at
                // once, so even a successful selection with no handles moves on and leaves this
                // entry's values at their defaults.
                bool loopCond = true;
                while (loopCond)
                {
                    SelectObjectsRetVal returnValue = 0;
                    AcadHandlesList userSelectedAcadHandles = PipeSelection(ref returnValue, selectionData.Prompt);

                    if (returnValue == SelectObjectsRetVal.SUCCESS)
                    {
                        loopCond = false;

                        // Each selected handle is checked in turn. For the supply prompt every
                        // handle must pass and the last one's values are kept; for the return
                        // prompt the first valid handle ends the loop.
                        foreach (string selectedAcadHandle in userSelectedAcadHandles.GetHandlesList())
                        {
                            try
                            {
                                string objectTypeName = magiComUtils.GetPartAttribute<string>(selectedAcadHandle, "/part/type/name");
                                selectionData.SystemID = magiComUtils.GetPartAttribute<string>(selectedAcadHandle, "/part/system/id");

                                // The result is the list index as text, or "-1" when the pipe's
                                // system ID is not in systems1. A pipe outside those systems is
                                // rejected below.
                                string systemIndex = FindSystemIndex(ref systems1, selectionData.SystemID);

                                // The branch is chosen by the prompt wording, so the prompt texts
                                // above must keep the words SUPPLY and RETURN.
                                if (selectionData.Prompt.Contains("SUPPLY"))
                                {
                                    if ((objectTypeName == "Pipe/supply" || objectTypeName.Contains("Open end")) && systemIndex != "-1")
                                    {
                                        selectionData.Pressure = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/part/ptot_sizingflow/pa");
                                        // The temperature path is built from the index. For
                                        // example, a system found at index 2 gives
                                        // /project/heating/system[2]/temp/supply.
                                        selectionData.Temperature = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/project/heating/system[" + systemIndex + "]/temp/supply");

                                        selectionData.Flow = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/part/qv_sizingflow/ls");

                                        CheckSecCircuitBalancing(selectionData.Pressure, selectionData.Flow);
                                        loopCond = false;
                                    }
                                    else
                                    {
                                        throw new Exception("Selected object is not a supply pipe.");
                                    }
                                }
                                else if (selectionData.Prompt.Contains("RETURN"))
                                {
                                    if ((objectTypeName == "Pipe/return" || objectTypeName.Contains("Open end")) && systemIndex != "-1")
                                    {
                                        // The return pipe is accepted only if its system ID equals
                                        // the one stored for the supply pick.
                                        if (pipesList[0].SystemID == pipesList[1].SystemID)
                                        {
                                            selectionData.Pressure = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/part/ptot_sizingflow/pa");
                                            selectionData.Temperature = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/project/heating/system[" + systemIndex + "]/temp/return");

                                            output.Flow_ls = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/part/qv_sizingflow/ls");

                                            output.SystemId1 = pipesList[0].SystemID.ToString(CultureInfo.InvariantCulture);
                                            output.TempSupply = pipesList[0].Temperature.ToString(CultureInfo.InvariantCulture);
                                            output.TempReturn = pipesList[1].Temperature.ToString(CultureInfo.InvariantCulture);

                                            // The pressure drop is the absolute difference of the
                                            // two sizing pressures. For example, a supply of 15000
                                            // Pa and a return of 12000 Pa give 3000 Pa, whichever
                                            // of the two is higher.
                                            output.PressureDrop_pa = Math.Abs(pipesList[0].Pressure - pipesList[1].Pressure);

                                            CheckSecCircuitBalancing(output.PressureDrop_pa, output.Flow_ls);
                                            loopCond = false;
                                            break;
                                        }
                                        else
                                        {
                                            throw new Exception("Selected pipes are not in the same system.");
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Selected object is not a return pipe.");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Selected object is not a supply or return pipe.");
                                }
                            }
                            catch (Exception e)
                            {
                                // A thrown exception with an empty message is shown as a missing
                                // system definition. Any other message is shown as it stands.
                                // Either way the whole method returns null.
                                if (e.Message == string.Empty)
                                {
                                    message = "Object system definition is missing.";
                                }
                                else
                                {
                                    message = e.Message;
                                }
                                MessageBox.Show(message, title, button, icon);
                                return null;
                            }
                        }
                    }
                    else if (returnValue == SelectObjectsRetVal.CANCELED)
                    {
                        return null;
                    }
                    else
                    {
                        // Only reached when the selection reported neither SUCCESS nor CANCELED.
                        // The message is shown and the same prompt is asked again.
                        if (selectionData.Prompt.Contains("SUPPLY"))
                        {
                            message = "Selected object is not a supply pipe.";
                        }
                        else if (selectionData.Prompt.Contains("RETURN"))
                        {
                            message = "Selected object is not a return pipe.";
                        }
                        MessageBox.Show(message, title, button, icon);
                    }
                }
            }

            return output;
        }
        
        /// <summary>
        /// Returns the primary pressure difference, or null when a pick is cancelled or the two
        /// picks are in different systems.
        /// </summary>
        public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems)
        {
            string message = string.Empty;
            const string title = "Primary circuit pipe selection";
            const MessageBoxButton button = MessageBoxButton.OK;
            const MessageBoxImage icon = MessageBoxImage.Error;

            List<PipeSelectionData> pipesList = new List<PipeSelectionData>
            {
                new PipeSelectionData("Select the outermost part of SUPPLY pipe in the primary circuit"),
                new PipeSelectionData("Select the outermost part of RETURN pipe in the primary circuit")
            };

            // Walks both picks. Stepping a back repeats the same prompt after a bad pick or an
            // empty selection.
            for (int a = 0; a < pipesList.Count; a++)
            {
                // The entry is taken by index, so stepping a back refills the same object when the
                // prompt is repeated.
                PipeSelectionData selectionData = pipesList[a];

                SelectObjectsRetVal returnValue = 0;
                AcadHandlesList userSelectedAcadHandles = PipeSelection(ref returnValue, selectionData.Prompt);

                if (returnValue == SelectObjectsRetVal.SUCCESS)
                {
#pragma warning disable 612
                    foreach (string selectedAcadHandle in userSelectedAcadHandles.GetHandlesList())
#pragma warning restore 612
                    {
                        try
                        {
                            string objectTypeName = magiComUtils.GetPartAttribute<string>(selectedAcadHandle, "/part/type/name");
                            selectionData.SystemID = magiComUtils.GetPartAttribute<string>(selectedAcadHandle, "/part/system/id");

                            string systemIndex = FindSystemIndex(ref systems, selectionData.SystemID);

                            // The part type must match the prompt (Pipe/supply or Pipe/return),
                            // unless it is an "Open end" part, which passes either prompt. In
                            // every case its system must also be found in systems.
                            if ((selectionData.Prompt.Contains("SUPPLY") && objectTypeName == "Pipe/supply") ||
                                (selectionData.Prompt.Contains("RETURN") && objectTypeName == "Pipe/return") || objectTypeName.Contains("Open end"))
							{
                                if(systemIndex != "-1")
								{
									selectionData.Pressure = magiComUtils.GetPartAttribute<double>(selectedAcadHandle, "/part/ptot_sizingflow/pa");
									// Moves to the next selected handle. With several handles, the
									// last valid one's pressure and system ID are the values kept.
									continue;
								}
							}							
							throw new Exception();
                        }
                        catch (Exception) // For other errors.
                        {
                            MessageBox.Show("Selected object is not a supply or return pipe\r\nor object has no defined system.", title, button, icon);
                            // Together with the loop increment this repeats the current prompt.
                            // The break drops the rest of this selection.
                            a--;
                            break;
                        }
                    }
                }                
                else if (returnValue == SelectObjectsRetVal.CANCELED)
                {
                    return null;
                }
                else
                {
                    a--;
                }
            }

            // Both picks must share a system. Otherwise the message is shown and null is returned,
            // the same result a cancel gives.
            if (pipesList[0].SystemID != pipesList[1].SystemID)
            {
                MessageBox.Show("Selected pipes are not in the same system.", title, button, icon);
                return null;
            }
            // For example, a supply of 12000 Pa and a return of 9500 Pa give 2500 Pa.
            return Math.Abs(pipesList[0].Pressure - pipesList[1].Pressure);
        }

        /// <summary>
        /// Returns the first picked entity that is a shunt with stored XML and at least two package
        /// parts. For each other entity an error message is shown and the next one is tried; null
        /// is returned when none qualifies or the selection did not succeed.
        /// </summary>
        public override Models.Shunt.Shunt ShuntSelection(string prompt_)
        {
            SelectObjectsRetVal returnValue = 0;
            AcadHandlesList userSelectedAcadHandles = ACADUtils.SelectObjects(prompt_, ref returnValue);

            if (returnValue == SelectObjectsRetVal.SUCCESS)
            {
				#pragma warning disable 612
				foreach (string shuntHandle in userSelectedAcadHandles.GetHandlesList())
				#pragma warning restore 612
				{
					try
					{
						// Only parts whose /part/type/define is EWAPART_SHUNT are accepted.
						if ("EWAPART_SHUNT" == magiComUtils.GetPartAttribute<string>(shuntHandle, "/part/type/define"))
						{
							string shuntData = XDataUtils.GetXrecord(shuntHandle, XRecAppName, XRecAppKey);
							if (!string.IsNullOrEmpty(shuntData))
							{
								Models.Shunt.Shunt shunt = XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(shuntData);

								// The handle and the primary system ID are taken from the picked
								// part, not from the stored XML.
								shunt.Handle = shuntHandle;
								shunt.PrimCircuit.SystemId1 = magiComUtils.GetPartAttribute<string>(shuntHandle, "/part/system/id");

								userSelectedAcadHandles = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(shuntHandle);
								if (userSelectedAcadHandles.Count > 1)
								{
									// The second entry of the package part list supplies the
									// secondary system ID. A package with one part or fewer is
									// rejected.
									shunt.SecCircuit.SystemId1 = magiComUtils.GetPartAttribute<string>(userSelectedAcadHandles.GetHandlesList()[1], "/part/system/id");
								}
								else
								{
									throw new Exception();
								}

								return shunt;
							}
							else
							{
								throw new Exception("Unable to access shunt data.");
							}
						}
						else
						{
							throw new Exception("Selected object is not a shunt unit.");
						}
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message, "Shunt selection", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
            }
            return null;
        }

        /// <summary>
        /// Re-reads flows, pressures and system temperatures from the drawing into the caller's
        /// shunt. The temperatures are read as project attributes with a null handle and indexed by
        /// each circuit's position in systems1.
        /// </summary>
        public override void UpdateShuntData(ref Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            string index = FindSystemIndex(ref systems1, shunt.PrimCircuit.SystemId1);
            shunt.PrimCircuit.DrivingPressure_Pa = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/drivingpressure/pa");
            shunt.PrimCircuit.Flow_ls = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/primary/qv/ls");
            shunt.PrimCircuit.TempSupply = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + index + "]/temp/supply");
            shunt.PrimCircuit.TempReturn = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + index + "]/temp/return");

            // The secondary index is also looked up in systems1.
            index = FindSystemIndex(ref systems1, shunt.SecCircuit.SystemId1);
            shunt.SecCircuit.Flow_ls = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/qv/ls");
            shunt.SecCircuit.PressureDrop_pa = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/dp/pa");
            shunt.SecCircuit.TempSupply = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + index + "]/temp/supply");
            shunt.SecCircuit.TempReturn = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + index + "]/temp/return");
        }

        public override void UpdateShuntPressureReq(ref Models.Shunt.Shunt shunt, double? primaryPressure)
        {
            // A null primary pressure is stored as 0.
            shunt.PrimCircuit.PressureReq_Pa = primaryPressure.GetValueOrDefault();
        }

        private AcadHandlesList PipeSelection(ref SelectObjectsRetVal returnValue, string prompt)
        {
            return ACADUtils.SelectObjects(prompt, ref returnValue);
        }

        /// <summary>
        /// Uses List.FindIndex, so the result is the zero-based position as text, or "-1" when no
        /// system has that ID.
        /// </summary>
        private string FindSystemIndex(ref List<BelviLixProjectSystem> heatSystems, string systemId)
        {
            return heatSystems.FindIndex(projectSystem => projectSystem.ID == systemId).ToString();
        }

        /// <summary>
        /// Serializes the whole shunt model and overwrites the xrecord entry on the given part.
        /// </summary>
        private void SetShuntXMLDataToXRec(string acadHandle, Models.Shunt.Shunt shunt)
        {
            string shuntData = XmlSerializeUtils.SerializeObject(shunt);
            XDataUtils.SetXrecord(acadHandle, XRecAppName, XRecAppKey, shuntData);
        }

        /// <summary>
        /// Writes the edited values into the existing part's attributes and then replaces its
        /// stored XML. Any failure returns false without a message.
        /// </summary>
        public override bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            try
            {                
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/usercode", updatedShunt.UserCode);
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/drivingpressure/min/pa", updatedShunt.PrimCircuit.DrivingPressure_Pa);
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/qv_sizing/ls", updatedShunt.PrimCircuit.Flow_ls);
                // The delta T mode is always set to Sizing here, written as the enum's name.
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/deltaTmode/id", Models.Shunt.Shunt.DeltaTMode.Sizing.ToString());
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/deltat/c", updatedShunt.DeltaT().ToString(CultureInfo.InvariantCulture));

                // The branch is chosen by the existing shunt's valve type, while the values
                // written come from updatedShunt.
                switch (belviLixShunt.CValve.Type)
                {
                    case (int)Valve.Types.Adjustable:
                        {
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmin", updatedShunt.CValve.KVSMax);
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmax", updatedShunt.CValve.KVSMin);
                            break;
                        }
                    case (int)Valve.Types.PressureIndependent:
                        {
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmin/pa", updatedShunt.CValve.DPMin_Pa);
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmax/pa", updatedShunt.CValve.DPMax_Pa);
                            break;
                        }
                    default: //Shunt.ControlValveTypes.ControlAndBalancing
                        {
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv", updatedShunt.CValve.KV);
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmin", updatedShunt.BValve.KvForMinDp);
                            magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmax", updatedShunt.BValve.KvForMaxDp);
                            break;
                        }
                }

                // The XML is written last, so it is stored only when every attribute write above
                // succeeded.
                SetShuntXMLDataToXRec(belviLixShunt.Handle, updatedShunt);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Re-registers the updated shunt and creates a new part with the old part's position,
        /// direction and normal. After the old part is erased it carries over the old system IDs
        /// and the new handle, then stores the XML on the new part.
        /// </summary>
        public override bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixshunt_, Models.Shunt.Shunt updatedShunt_)
        {
            try
            {
                AddShuntToBelviLixProject(updatedShunt_);

                // An old handle that is not real ends in the same message as a failed creation. By
                // then the device has already been added by the call above.
                if (AcadHandlesList.IsRealAcadHandle(belviLixshunt_.Handle))
                {
                    Point3D location = magiComUtils.GetPartAttribute<Point3D>(belviLixshunt_.Handle, "/part/position/wcs");
                    Vector3D direction = magiComUtils.GetPartAttribute<Vector3D>(belviLixshunt_.Handle, "/part/direction/wcs");
                    Vector3D normal = magiComUtils.GetPartAttribute<Vector3D>(belviLixshunt_.Handle, "/part/normal/wcs");

                    int version = magiComUtils.GetVersion();
                    string insertedShuntAcadHandle = CreateShunt(updatedShunt_, version, location, direction, normal);
                    if (AcadHandlesList.IsRealAcadHandle(insertedShuntAcadHandle))
                    {
                        // The old unit is erased only once the new one exists, so a failed creation
                        // leaves it in the drawing.
                        magiComUtils.ErasePart(belviLixshunt_.Handle);
                        updatedShunt_.Handle = insertedShuntAcadHandle;
                        // The system IDs are copied from the old model, so any system IDs set on
                        // updatedShunt_ are overwritten before the XML is stored.
                        updatedShunt_.PrimCircuit.SystemId1 = belviLixshunt_.PrimCircuit.SystemId1;
                        updatedShunt_.SecCircuit.SystemId1 = belviLixshunt_.SecCircuit.SystemId1;
                        SetShuntXMLDataToXRec(insertedShuntAcadHandle, updatedShunt_);

                        return true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot update shunt unit model.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        /// <summary>
        /// Puts the unit back in its place with its direction reversed, re-created the way
        /// ReplaceShuntUnit does it, and keeps its stored XML.
        /// </summary>
        public override bool MirrorShunt(Models.Shunt.Shunt shunt_)
        {
            try
            {
                // Position, normal and stored XML are read before the old part is erased, because
                // they cannot be read from its handle afterwards.
                Point3D location = magiComUtils.GetPartAttribute<Point3D>(shunt_.Handle, "/part/position/wcs");
                Vector3D direction = magiComUtils.GetPartAttribute<Vector3D>(shunt_.Handle, "/part/direction/wcs");
                Vector3D normal = magiComUtils.GetPartAttribute<Vector3D>(shunt_.Handle, "/part/normal/wcs");
                string shuntData = XDataUtils.GetXrecord(shunt_.Handle, XRecAppName, XRecAppKey);

                // Negating the direction vector reverses the unit's facing while position and
                // normal stay the same.
                string insertedShuntAcadHandle = CreateShunt(shunt_, magiComUtils.GetVersion(), location, -direction, normal);
                if (AcadHandlesList.IsRealAcadHandle(insertedShuntAcadHandle))
                {
                    magiComUtils.ErasePart(shunt_.Handle);
                    shunt_.Handle = insertedShuntAcadHandle;
                    // The old XML is copied as it was read rather than serialized again from
                    // shunt_. The only change the caller sees is the new Handle.
                    XDataUtils.SetXrecord(insertedShuntAcadHandle, XRecAppName, XRecAppKey, shuntData);
                    return true;
                }
                throw new Exception();
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot mirror shunt unit.", "Shunt mirror operation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        #region QPD Records

        /// <summary>
        /// Creates temporary QPD database file.
        /// </summary>
        private void CreateTempDatabase(Models.Shunt.Shunt customerShunt)
        {
            // A fresh manager is created on each call. The database is opened, filled with the
            // shunt records and closed before the device is added.
            qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref customerShunt);
            qpdManager.CreateShuntRecords(customerShunt);
            qpdManager.CloseDB();
        }

        /// <summary>
        /// Delete temp QPD database file.
        /// </summary>
        /// <param name="shunt_">Shunt used to get the temp db filename.</param>
        private void DeleteTempDatabase(Models.Shunt.Shunt shunt_)
        {
            // The file to delete is taken from the shunt's QpdFileName, so this must receive the
            // same shunt that was passed to CreateTempDatabase.
            qpdManager.DeleteDB(shunt_.QpdFileName);
        }
        #endregion

        /// <summary>
        /// Order matters here. The temporary database must exist when the device is added and is
        /// deleted only afterwards, also when the add fails. A nonzero return code counts as a
        /// failure.
        /// </summary>
        private void AddShuntToBelviLixProject(Models.Shunt.Shunt shunt_)
        {
            CreateTempDatabase(shunt_);
            
            // The product ID is cut to at most 30 characters. The same call is made again in
            // CreateShunt, so the registered device and the created part get the same ID.
            string productId = shunt_.LengthLimitedProductID(30);

            try
            {
                // The QPD file, the user code and the product ID (passed twice) identify the
                // device.
                if (magiComUtils.AddDeviceToBelviLixProject(shunt_.QpdFileName, "hShuntStationType", shunt_.UserCode, productId, productId) != 0)
                {
                    throw new Exception();
                }
            }
            finally
            {
                DeleteTempDatabase(shunt_);
            }
        }

        /// <summary>
        /// Creates the shunt part through the MagiCOM create call that matches the control valve
        /// type and returns the new handle. PressureIndependent and Adjustable valves require a
        /// version of at least 20174000; below that the code throws, and the calling method catches
        /// it.
        /// </summary>
        private string CreateShunt(Models.Shunt.Shunt shunt_, int belviLixVersion, Point3D position_, Vector3D direction_, Vector3D normal_)
        {
            CultureInfo cultureInfoProvider = CultureInfo.InvariantCulture;
            switch (shunt_.CValve.Type)
            {
                case (int)Valve.Types.PressureIndependent:
                    {
                        if (belviLixVersion < 20174000)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return magiComUtils.CreatePressureIndependentControlValveShunt(
                            shunt_.UserCode,
                            shunt_.LengthLimitedProductID(30),
                            shunt_.LengthLimitedProductID(30),
                            shunt_.PrimCircuit.SystemId1,
                            shunt_.SecCircuit.SystemId1,
                            GetShuntPPDialogAttributeList(),
                            shunt_.PrimCircuit.Flow_ls.ToString(cultureInfoProvider),
                            shunt_.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfoProvider),
                            shunt_.CValve.DPMin_Pa.ToString(cultureInfoProvider),
                            shunt_.CValve.DPMax_Pa.ToString(cultureInfoProvider),
                            ((int)Models.Shunt.Shunt.DeltaTMode.Sizing).ToString(cultureInfoProvider),
                            shunt_.DeltaT().ToString(cultureInfoProvider),
                            5.0.ToString(cultureInfoProvider),
                            5.0.ToString(cultureInfoProvider),
                            position_,
                            direction_,
                            normal_);
                        }
                    }
                case (int)Valve.Types.Adjustable:
                    {
                        if (belviLixVersion < 20174000)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return magiComUtils.CreateAdjustableControlValveShunt(
                            shunt_.UserCode,
                            shunt_.LengthLimitedProductID(30),
                            shunt_.LengthLimitedProductID(30),
                            shunt_.PrimCircuit.SystemId1,
                            shunt_.SecCircuit.SystemId1,
                            GetShuntPPDialogAttributeList(),
                            shunt_.PrimCircuit.Flow_ls.ToString(cultureInfoProvider),
                            shunt_.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfoProvider),
                            shunt_.CValve.KVSMax.ToString(cultureInfoProvider),
                            shunt_.CValve.KVSMin.ToString(cultureInfoProvider),
                            ((int)Models.Shunt.Shunt.DeltaTMode.Sizing).ToString(),
                            shunt_.DeltaT().ToString(cultureInfoProvider),
                            5.0.ToString(cultureInfoProvider),
                            5.0.ToString(cultureInfoProvider),
                            position_,
                            direction_,
                            normal_);
                        }
                    }
                // Any valve type other than PressureIndependent or Adjustable lands here. It sends
                // both balancing valve Kv values and the control valve Kv, and has no version
                // check.
                default:
                    {
                        return magiComUtils.CreateControlAndBalancingValveShunt(
                        shunt_.UserCode,
                        shunt_.LengthLimitedProductID(30),
                        shunt_.LengthLimitedProductID(30),
                        shunt_.PrimCircuit.SystemId1,
                        shunt_.SecCircuit.SystemId1,
                        GetShuntPPDialogAttributeList(),
                        shunt_.PrimCircuit.Flow_ls.ToString(cultureInfoProvider),
                        shunt_.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfoProvider),
                        shunt_.BValve.KvForMinDp.ToString(cultureInfoProvider),
                        shunt_.BValve.KvForMaxDp.ToString(cultureInfoProvider),
                        shunt_.CValve.KV.ToString(cultureInfoProvider),
                        ((int)Models.Shunt.Shunt.DeltaTMode.Sizing).ToString(cultureInfoProvider),
                        shunt_.DeltaT().ToString(cultureInfoProvider),
                        5.0.ToString(cultureInfoProvider),
                        5.0.ToString(cultureInfoProvider),
                        position_,
                        direction_,
                        normal_);
                    }
            }
        }
    }
}
