CREATE TABLE EmpresaParm (
	EmpresaId INTEGER NOT NULL,
	EmpresaParmNombre TEXT NOT NULL,
	EmpresaParmValor TEXT NOT NULL,
	PRIMARY KEY (EmpresaId, EmpresaParmNombre)
);
CREATE TABLE ComprobantesXML (
	EmpresaId INTEGER NOT NULL,
	ComprobanteIDUnico TEXT NOT NULL,
	ComprobanteXML TEXT NOT NULL,
	ComprobanteProcesado INTEGER NOT NULL,
	ComprobanteAUXFECabID INTEGER,
	ComprobanteAUXFEFechaAlta TEXT,
	ComprobanteAdenda TEXT,
	ComprobanteError INTEGER,
	ComprobanteErrorDescripcion TEXT,
	PRIMARY KEY (EmpresaId, ComprobanteIDUnico)
);
